/*
 * Page that shows the root shared folders of the current NAS entry in a list view or an icon view,
 * with login, logout, settings, up and view-toggle actions on the application bar. NAS work runs
 * as a chain of commands: Confirmation_Start checks the network and runs a confirmation, and on
 * success the next step runs (login, logout or root listing). Each Finished handler sends UI work
 * through the Dispatcher. The root listing lives at index 0 of the model's CurrentFileInfoList,
 * which also keeps scroll offsets for both views across navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using WebAxsW.Controls;
using WebAxsW.ViewModels;
using WebAxsW.Models;

namespace WebAxsW
{
	public partial class SharedFoldersPage : PhoneApplicationPage
	{
		#region private properties

		/// <summary>
		/// Makes sure the app bar texts, the title and the auto-login choice are read only on the
		/// first visit to this page instance.
		/// </summary>
		private bool _isFirst = true;
		/// <summary>
		/// This flag is set while the page is being left, so the Finished handlers drop results
		/// that arrive after Disconnect.
		/// </summary>
		private bool _isDisconnecting = false;
		/// <summary>
		/// Scroll offsets waiting to be applied to the list view and the icon view; 0 means nothing
		/// is pending.
		/// </summary>
		private double _restoreVerticalOffsetList = 0;
		private double _restoreVerticalOffsetIcon = 0;
		private NasInfoItemViewModel NasInfo { get { return App.Model.CurrentNasInfoItem; } }
		private Models.NasConnection NasConn { get { return App.Model.CurrentNasConnection; } }
		/// <summary>
		/// Points at whichever of ListView and IconView is visible; UpdateListView sets it.
		/// </summary>
		private ListBox _folderList;
		private BackKeyCancel _backKeyCancel = new BackKeyCancel();
		private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

		#endregion
		
		#region constructor

		// 构造函数
		public SharedFoldersPage()
		{
			InitializeComponent();
			_backKeyCancel.Initialize();
		}

		#endregion

		#region OnNavigatedTo override

		protected override void OnNavigatedTo( NavigationEventArgs e )
		{
			base.OnNavigatedTo( e );
			base.Language = System.Windows.Markup.XmlLanguage.GetLanguage( WebAxsW.Resources.AppResources.PROPERTY_LANGUAGE );
			base.IsEnabled = true;
			_backKeyCancel.NavigatedTo( e );
			_rotateTransitionExec.NavigatedTo();

			IDictionary<string, object> state = PhoneApplicationService.Current.State;
			_isDisconnecting = false;
			bool WaitProcess = false;
			bool autoLogin = false;
			// Only the first visit reads AutoLogin, so coming back from another page never starts
			// an automatic login.
			if ( _isFirst )
			{
				ApplicationBarIconButton upButton = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
				upButton.Text = WebAxsW.Resources.AppResources.BUTTON_UP;
				ApplicationBarMenuItem settingsMenu = base.ApplicationBar.MenuItems[1] as ApplicationBarMenuItem;
				settingsMenu.Text = WebAxsW.Resources.AppResources.MENU_SETTINGS;
				this.ApplicationTitle.Text = NasInfo.NasName;
				autoLogin = NasInfo.AutoLogin;
				_isFirst = false;
			}
			// This runs early so _folderList and the toggle button are set before anything below
			// uses them.
			UpdateListView();
			// Only the root listing at index 0 is kept when returning here. For example, a list of
			// 3 entries calls RemoveRange(1, 2) and is left with one.
			if ( App.Model.CurrentFileInfoList.Count > 1 )
			{
				App.Model.CurrentFileInfoList.RemoveRange( 1, App.Model.CurrentFileInfoList.Count - 1 );
			}
			// A RefreshSharedFolder flag left in state empties the list, which forces a reload
			// below.
			if ( state.ContainsKey( "RefreshSharedFolder" ) )
			{
				App.Model.CurrentFileInfoList.Clear();
				state.Remove( "RefreshSharedFolder" );
			}
			// NasInfo holds the copy that LoginMenu_Click passed to the login page. With a Result
			// of Ok, the listing is always reloaded, and the edits are saved only if one of the
			// five compared fields changed.
			if ( state.ContainsKey( "NasInfo" ) )
			{
				if ( state.Contains( new KeyValuePair<string, object>( "Result", "Ok" ) ) )
				{
					App.Model.CurrentFileInfoList.Clear();
					NasInfoItemViewModel nasInfoItem = ( NasInfoItemViewModel )state["NasInfo"];
					NasInfoItemViewModel nasInfo = App.Model.CurrentNasInfoItem;
					if( nasInfoItem.User != nasInfo.User
						|| nasInfoItem.Password != nasInfo.Password
						|| nasInfoItem.SaveUser != nasInfo.SaveUser
						|| nasInfoItem.SavePassword != nasInfo.SavePassword
						|| nasInfoItem.AutoLogin != nasInfo.AutoLogin )
					{
						int selectedIndex = App.Model.CurrentNasInfoIndex;
						if ( selectedIndex >= 0 )
						{
							// The edits are copied into the list's own entry, and the current
							// session cookie is carried over. That entry becomes current, which
							// through the model's setter also replaces the connection, and then
							// the list is written.
							nasInfoItem.CopyTo( App.Model.NasInfoList.Collection[selectedIndex] );
							App.Model.NasInfoList.Collection[selectedIndex].SessionCookie = App.Model.CurrentNasInfoItem.SessionCookie;
							App.Model.CurrentNasInfoItem = App.Model.NasInfoList.Collection[selectedIndex];
							App.Model.NasInfoList.Write();
						}
					}
				}
				// Both keys are removed whatever the result, so the same return is never handled
				// twice.
				state.Remove( "Result" );
				state.Remove( "NasInfo" );
			}

			UpdateApplicationBar();
			// An empty list means there is no listing yet. A blank placeholder goes to index 0 so
			// later code can index it. The load is queued to run after this method returns, and it
			// either logs in first or lists the folders directly.
			if ( App.Model.CurrentFileInfoList.Count <= 0 )
			{
				App.Model.CurrentFileInfoList.Add( new FileInfoListViewModel() );
				WaitProcess = true;
				ViewProgress( true );
				Dispatcher.BeginInvoke( delegate
				{
					if ( autoLogin )
					{
						Confirmation_Start( Login_Start, null, true );
					}
					else
					{
						Confirmation_Start( FileInfoList_Start, null, true );
					}
				} );
			}
			else
			{
				// Otherwise the cached root listing is reused. Its stored offsets move into the
				// restore fields and are zeroed, so they are recorded again when the page is left.
				_restoreVerticalOffsetList = App.Model.CurrentFileInfoList[0].VerticalOffsetList;
				App.Model.CurrentFileInfoList[0].VerticalOffsetList = 0;
				_restoreVerticalOffsetIcon = App.Model.CurrentFileInfoList[0].VerticalOffsetIcon;
				App.Model.CurrentFileInfoList[0].VerticalOffsetIcon = 0;
				if ( App.Model.CurrentFileInfoList[0].HasSubCollection == false )
				{
					App.Model.CurrentFileInfoList[0].SetSubCollection(true, false, false);
				}
				LayoutRoot.DataContext = App.Model.CurrentFileInfoList[0];
			}
			// While a load runs, the app bar stays hidden until a load handler shows it.
			if ( WaitProcess == false )
			{
				base.ApplicationBar.IsVisible = true;
			}
		}

		#endregion

		#region event Handler

		/// <summary>
		/// Applies the pending offset to the visible view once it is loaded; any exception from the
		/// lookup or the scroll is ignored.
		/// </summary>
		private void PhoneApplicationPage_Loaded( object sender, RoutedEventArgs e )
		{
			try
			{
				_rotateTransitionExec.Loaded( this.Orientation );
				if ( App.Model.Settings.IconView )
				{
					IconView.FindChild<ScrollViewer>().ScrollToVerticalOffset( _restoreVerticalOffsetIcon );
					_restoreVerticalOffsetIcon = 0;
				}
				else
				{
					ListView.FindChild<ScrollViewer>().ScrollToVerticalOffset( _restoreVerticalOffsetList );
					_restoreVerticalOffsetList = 0;
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// The page is marked as disconnecting before Disconnect is called, so a command result
		/// that arrives later is ignored. The visible view's offset is saved only if none is stored
		/// yet. A restore offset still pending for the hidden view is written back rather than
		/// lost.
		/// </summary>
		protected override void OnNavigatingFrom( NavigatingCancelEventArgs e )
		{
			base.OnNavigatingFrom( e );
			_rotateTransitionExec.NavigatingFrom();
			_isDisconnecting = true;
			NasConn.Disconnect();
			double offset = _folderList.FindChild<ScrollViewer>().VerticalOffset;
			if ( App.Model.Settings.IconView )
			{
				if ( App.Model.CurrentFileInfoList[0].VerticalOffsetIcon == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetIcon = offset;
				}
				if ( _restoreVerticalOffsetList != 0 && App.Model.CurrentFileInfoList[0].VerticalOffsetList == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetList = _restoreVerticalOffsetList;
				}
			}
			else
			{
				if ( App.Model.CurrentFileInfoList[0].VerticalOffsetList == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetList = offset;
				}
				if ( _restoreVerticalOffsetIcon != 0 && App.Model.CurrentFileInfoList[0].VerticalOffsetIcon == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetIcon = _restoreVerticalOffsetIcon;
				}
			}
		}

		protected override void OnNavigatedFrom( NavigationEventArgs e )
		{
			base.OnNavigatedFrom( e );
			// Pairs with the Disconnect call in OnNavigatingFrom; the progress overlay is then
			// hidden.
			NasConn.WaitDisconnected();
			ProgressGrid.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// BackKeyCancel is checked first, and if it handles the press nothing else runs. A
		/// disabled page with no progress overlay is already leaving through another action, so the
		/// press is cancelled; otherwise the page is disabled and the bar hidden while going back.
		/// </summary>
		protected override void OnBackKeyPress( CancelEventArgs e )
		{
			base.OnBackKeyPress( e );
			if ( _backKeyCancel.BackKeyPress( e ) )
			{
				return;
			}
			if ( !base.IsEnabled && ProgressGrid.Visibility == Visibility.Collapsed )
			{
				e.Cancel = true;
				return;
			}
			base.IsEnabled = false;
			base.ApplicationBar.IsVisible = false;
		}

		protected override void OnOrientationChanged( OrientationChangedEventArgs e )
		{
			base.OnOrientationChanged( e );
			_rotateTransitionExec.OrientationChanged( e );
		}

		/// <summary>
		/// The selection is cleared at once so the same folder can be picked again. Clearing raises
		/// this event again with index -1, which the check skips. The index passed to FilesPage is
		/// the list count, so with only the root entry it is 1.
		/// </summary>
		private void FolderList_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( _folderList.SelectedIndex != -1 )
			{
				_folderList.SelectedIndex = -1;
				base.IsEnabled = false;
				base.ApplicationBar.IsVisible = false;
				FileInfoItemViewModel fileInfoItem = ( FileInfoItemViewModel )e.AddedItems[0];
				string url = String.Format( "/FilesPage.xaml?path={0}&index={1}", Net.HttpWebClientBase.EscapePath( fileInfoItem.Path ), App.Model.CurrentFileInfoList.Count );
				NavigationService.Navigate( new Uri( url, UriKind.Relative ) );
			}
		}

		/// <summary>
		/// When logged out, a separate copy of the entry goes to the login page under the NasInfo
		/// key, and OnNavigatedTo reads it on return. When logged in, logout runs after a
		/// confirmation.
		/// </summary>
		private void LoginMenu_Click( object sender, EventArgs e )
		{
			if ( NasInfo.IsLogin == false )
			{
				base.IsEnabled = false;
				base.ApplicationBar.IsVisible = false;
				IDictionary<string, object> state = PhoneApplicationService.Current.State;
				state["NasInfo"] = new NasInfoItemViewModel( App.Model.CurrentNasInfoItem );
				NavigationService.Navigate( new Uri( "/LoginPage.xaml", UriKind.Relative ) );
			}
			else
			{
				ViewProgress( true );
				Confirmation_Start( Logout_Start, null, true );
			}
		}

		private void SettingsMenu_Click( object sender, EventArgs e )
		{
			base.IsEnabled = false;
			base.ApplicationBar.IsVisible = false;
			NavigationService.Navigate( new Uri( "/SettingsPage.xaml", UriKind.Relative ) );
		}

		private void UpButton_Click( object sender, EventArgs e )
		{
			base.IsEnabled = false;
			base.ApplicationBar.IsVisible = false;
			NavigationService.GoBack();
		}

		private void ViewButton_Click( object sender, EventArgs e )
		{
			double offset = _folderList.FindChild<ScrollViewer>().VerticalOffset;
			if ( App.Model.Settings.IconView )
			{
				if ( App.Model.CurrentFileInfoList[0].VerticalOffsetIcon == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetIcon = offset;
				}
				App.Model.CurrentFileInfoList[0].VerticalOffsetList = 0;
			}
			else
			{
				if ( App.Model.CurrentFileInfoList[0].VerticalOffsetList == 0 )
				{
					App.Model.CurrentFileInfoList[0].VerticalOffsetList = offset;
				}
				App.Model.CurrentFileInfoList[0].VerticalOffsetIcon = 0;
			}
			App.Model.Settings.IconView = !App.Model.Settings.IconView;
			UpdateListView();
		}

		#endregion

		#region NAS Connection methods

		/// <summary>
		/// Passes nextProcess and its parameter to Confirmation_Finished through the command. If
		/// the network is unavailable nothing is sent, and the error is shown only when
		/// doAfterErrorProcess is true.
		/// </summary>
		private void Confirmation_Start( NasConnectionCommand.NextProcessDelegate nextProcess, object nextProcessParam, bool doAfterErrorProcess )
		{
			string errorText;
			if ( NasConn.IsNetworkAvailable( out errorText ) == false )
			{
				if ( doAfterErrorProcess )
				{
					ViewProgress( false );
					MessageBox.Show( errorText, WebAxsW.Resources.AppResources.CAPTION_ERROR, MessageBoxButton.OK );
					base.ApplicationBar.IsVisible = true;
				}
			}
			else
			{
				NasConnectionCommand command = NasConn.Confirmation_GetCommand();
				command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler( Confirmation_Finished );
				command.NextProcess = nextProcess;
				command.NextProcessParam = nextProcessParam;
				command.DoAfterErrorProcess = doAfterErrorProcess;
				NasConn.Confirmation_Execute( command );
			}
		}

		/// <summary>
		/// Command_Finished and then the next step are queued on the dispatcher in that order, so
		/// the finished command is handled before the next one begins. On failure the error is
		/// shown only if the caller asked for it.
		/// </summary>
		private void Confirmation_Finished( object sender, Models.NasConnectionEventArgs e )
		{
			NasConnectionCommand command = ( NasConnectionCommand )sender;
			if ( _isDisconnecting )
			{
				return;
			}
			Dispatcher.BeginInvoke( () => { NasConn.Command_Finished( command ); } );
			if ( e.Succeeded )
			{
				NasConnectionCommand.NextProcessDelegate NextProcess = command.NextProcess;
				if ( NextProcess != null )
				{
					Dispatcher.BeginInvoke( () => { NextProcess( command.NextProcessParam ); } );
				}
			}
			else if ( command.DoAfterErrorProcess )
			{
				Dispatcher.BeginInvoke( () =>
				{
					ViewProgress( false );
					MessageBox.Show( e.Text, WebAxsW.Resources.AppResources.CAPTION_ERROR, MessageBoxButton.OK );
					base.ApplicationBar.IsVisible = true;
				} );
			}
		}

		private void Login_Start( object param )
		{
			NasConnectionCommand command = NasConn.Login_GetCommand();
			command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler( Login_Finished );
			NasConn.Login_Execute( command, NasInfo.User, NasInfo.Password );
		}

		private void Login_Finished( object sender, Models.NasConnectionEventArgs e )
		{
			NasConnectionCommand command = ( NasConnectionCommand )sender;
			if ( _isDisconnecting )
			{
				return;
			}
			Dispatcher.BeginInvoke( () => { NasConn.Command_Finished( command ); } );
			if ( e.Succeeded )
			{
				// The webaxs_session cookie is taken from the login response; with no cookie
				// collection the previous cookie stays. After that the bar text is updated and the
				// root is listed.
				if ( command.InnerCommand.Cookies != null )
				{
					NasInfo.SessionCookie = command.InnerCommand.Cookies["webaxs_session"];
				}
				Dispatcher.BeginInvoke( () =>
				{
					UpdateApplicationBar();
					FileInfoList_Start( null );
				} );
			}
			else
			{
				Dispatcher.BeginInvoke( () =>
				{
					ViewProgress( false );
					MessageBox.Show( e.Text, WebAxsW.Resources.AppResources.CAPTION_ERROR, MessageBoxButton.OK );
					base.ApplicationBar.IsVisible = true;
				} );
			}
		}

		private void Logout_Start( object param )
		{
			NasConnectionCommand command = NasConn.Logout_GetCommand();
			command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler( Logout_Finished );
			NasConn.Logout_Execute( command );
		}

		private void Logout_Finished( object sender, Models.NasConnectionEventArgs e )
		{
			NasConnectionCommand command = ( NasConnectionCommand )sender;
			if ( _isDisconnecting )
			{
				return;
			}
			Dispatcher.BeginInvoke( () => { NasConn.Command_Finished( command ); } );
			if ( e.Succeeded )
			{
				// The cookie is dropped, and the list is reset to one placeholder at index 0
				// before the root is listed again.
				NasInfo.SessionCookie = null;
				Dispatcher.BeginInvoke( () =>
				{
					UpdateApplicationBar();
					App.Model.CurrentFileInfoList.Clear();
					App.Model.CurrentFileInfoList.Add( new FileInfoListViewModel() );
					FileInfoList_Start( null );
				} );
			}
			else
			{
				Dispatcher.BeginInvoke( () =>
				{
					ViewProgress( false );
					MessageBox.Show( e.Text, WebAxsW.Resources.AppResources.CAPTION_ERROR, MessageBoxButton.OK );
					base.ApplicationBar.IsVisible = true;
				} );
			}
		}

		private void FileInfoList_Start( object param )
		{
			NasConnectionCommand command = NasConn.FileInfoList_GetCommand();
			command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler( FileInfoList_Finished );
			// Always lists the root path.
			NasConn.FileInfoList_Execute( command, "/", false, false );
		}

		private void FileInfoList_Finished( object sender, Models.NasConnectionEventArgs e )
		{
			NasConnectionCommand command = ( NasConnectionCommand )sender;
			if ( _isDisconnecting )
			{
				return;
			}
			Dispatcher.BeginInvoke( () => { NasConn.Command_Finished( command ); } );
			if ( e.Succeeded )
			{
				// Index 0 exists here because a placeholder is added before every load. It is set
				// on the calling thread, while the binding and overlay changes go through the
				// dispatcher.
				App.Model.CurrentFileInfoList[0] = e.FileInfoList;
				Dispatcher.BeginInvoke( () =>
				{
					// Fresh data discards the pending restore offsets. The app bar is shown in a
					// later dispatcher pass, after the overlay is hidden.
					_restoreVerticalOffsetList = 0;
					_restoreVerticalOffsetIcon = 0;
					LayoutRoot.DataContext = e.FileInfoList;
					ViewProgress( false );
					Dispatcher.BeginInvoke( () =>
					{
						base.ApplicationBar.IsVisible = true;
					} );
				} );
			}
			else
			{
				Dispatcher.BeginInvoke( () =>
				{
					ViewProgress( false );
					MessageBox.Show( e.Text, WebAxsW.Resources.AppResources.CAPTION_ERROR, MessageBoxButton.OK );
					base.ApplicationBar.IsVisible = true;
				} );
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// MenuItems[0] is the login/logout entry, and its text follows NasInfo.IsLogin.
		/// </summary>
		private void UpdateApplicationBar()
		{
			ApplicationBarMenuItem loginMenu = base.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
			if ( NasInfo.IsLogin == false )
			{
				loginMenu.Text = WebAxsW.Resources.AppResources.MENU_LOGIN;
			}
			else
			{
				loginMenu.Text = WebAxsW.Resources.AppResources.MENU_LOGOUT;
			}
		}

		/// <summary>
		/// Shows one of the two views and points _folderList at it. The toggle button is set to
		/// offer the other view, and any pending offset is applied to the shown view.
		/// </summary>
		private void UpdateListView()
		{
			ApplicationBarIconButton viewButton =
				base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
			if ( App.Model.Settings.IconView )
			{
				this.ListView.Visibility = Visibility.Collapsed;
				this.IconView.Visibility = Visibility.Visible;
				_folderList = this.IconView;
				viewButton.Text = WebAxsW.Resources.AppResources.BUTTON_LISTVIEW;
				viewButton.IconUri = new Uri( "/Icons/appbar.listview.rest.png", UriKind.Relative );
				if ( _restoreVerticalOffsetIcon != 0 )
				{
					IconView.FindChild<ScrollViewer>().ScrollToVerticalOffset( _restoreVerticalOffsetIcon );
					_restoreVerticalOffsetIcon = 0;
				}
			}
			else
			{
				this.IconView.Visibility = Visibility.Collapsed;
				this.ListView.Visibility = Visibility.Visible;
				_folderList = this.ListView;
				viewButton.Text = WebAxsW.Resources.AppResources.BUTTON_ICONVIEW;
				viewButton.IconUri = new Uri( "/Icons/appbar.iconview.rest.png", UriKind.Relative );
				if ( _restoreVerticalOffsetList != 0 )
				{
					ListView.FindChild<ScrollViewer>().ScrollToVerticalOffset( _restoreVerticalOffsetList );
					_restoreVerticalOffsetList = 0;
				}
			}
		}
		
		/// <summary>
		/// Showing the overlay hides the app bar and disables the page. Hiding it re-enables the
		/// page but leaves the app bar to the caller.
		/// </summary>
		private void ViewProgress( bool isVisible )
		{
			if ( isVisible )
			{
				base.ApplicationBar.IsVisible = false;
				this.TitlePanel.Opacity = 0.5;
				this.ContentPanel.Opacity = 0.5;
				base.IsEnabled = false;
				this.ProgressGrid.Visibility = Visibility.Visible;
			}
			else
			{
				this.ProgressGrid.Visibility = Visibility.Collapsed;
				base.IsEnabled = true;
				this.ContentPanel.Opacity = 1;
				this.TitlePanel.Opacity = 1;
			}
		}
		#endregion
	}
}
