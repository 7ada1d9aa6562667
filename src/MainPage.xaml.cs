/*
 * Shows the list of NAS entries and switches between a view mode, where tapping an entry opens it,
 * and an edit mode with multi-select, edit, delete and reordering. Pages hand data to each other
 * through PhoneApplicationService.Current.State under the keys NasInfo, Mode, Index and Result,
 * and OnNavigatedTo applies an Ok result and then removes those keys. Every change to the NAS
 * collection refreshes the panels and writes the list out. Before each navigation the page is
 * disabled and its application bar hidden so that repeated taps are ignored, and OnNavigatedTo
 * turns both back on. RotateTransitionExec plays a rotate animation on orientation changes only
 * between its NavigatedTo and NavigatingFrom calls.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Microsoft.Phone.Tasks;
using WebAxsW.ViewModels;
using WebAxsW.Resources;

namespace WebAxsW
{
	/// <summary>
	/// ローテーション遷移を制御します。
	/// 各ページのインスタンス内で一対一に関連付けることでアプリケーション全体のローテーション遷移を調整します。
	/// </summary>
	public class RotateTransitionExec
	{
		/// <summary>
		/// Cleared by NavigatingFrom, so an orientation change that arrives while the page is being
		/// left plays no animation.
		/// </summary>
		private bool _rotateEnable = true;
		/// <summary>
		/// Holds the orientation the last animation ended in, which decides the direction and angle
		/// of the next one; it keeps the enum default until Loaded sets it.
		/// </summary>
		private PageOrientation _prevOrientation;

		/// <summary>
		/// ローテーション遷移を有効にします。
		/// 遷移対象となるページの OnNavigatedTo で呼び出してください。
		/// </summary>
		public void NavigatedTo()
		{
			_rotateEnable = true;
		}

		/// <summary>
		/// ページのローテーション状態を初期化します。
		/// 遷移対象ページの Loaded で呼び出しください。
		/// </summary>
		/// <param name="orientation">OnLoad 発生時の画面の向き</param>
		public void Loaded(PageOrientation orientation)
		{
			_prevOrientation = orientation;
		}

		/// <summary>
		/// ローテーション遷移を無効にします。
		/// 遷移対象となるページの OnNavigatingFrom で呼び出してください。
		/// </summary>
		public void NavigatingFrom()
		{
			_rotateEnable = false;
		}

		/// <summary>
		/// ローテーション遷移を実行します。
		/// NavigatedTo から NavigatingFrom の間に呼び出された場合のみ動作します。
		/// 遷移対象となるページの OnOrientationChanged で呼び出してください。
		/// </summary>
		/// <param name="e">OnOrientationChanged で渡された引数</param>
		public void OrientationChanged(OrientationChangedEventArgs e)
		{
			if (!_rotateEnable)
				return;
			PageOrientation current = e.Orientation;
			RotateTransition transition = new RotateTransition();

			// Example: from PortraitUp to LandscapeRight gives In90Counterclockwise; from
			// LandscapeRight to LandscapeLeft gives In180Clockwise; from LandscapeLeft to
			// PortraitUp gives In90Counterclockwise. Any orientation not listed leaves Mode at its
			// default.
			switch (current)
			{
			case PageOrientation.Landscape:
			case PageOrientation.LandscapeRight:
				if (_prevOrientation == PageOrientation.PortraitUp)
					transition.Mode = RotateTransitionMode.In90Counterclockwise;
				else
					transition.Mode = RotateTransitionMode.In180Counterclockwise;
				break;
			case PageOrientation.LandscapeLeft:
				if (_prevOrientation == PageOrientation.LandscapeRight)
					transition.Mode = RotateTransitionMode.In180Clockwise;
				else
					transition.Mode = RotateTransitionMode.In90Clockwise;
				break;
			case PageOrientation.Portrait:
			case PageOrientation.PortraitUp:
				if (_prevOrientation == PageOrientation.LandscapeLeft)
					transition.Mode = RotateTransitionMode.In90Counterclockwise;
				else
					transition.Mode = RotateTransitionMode.In90Clockwise;
				break;
			}

			// 現在のページに対して RotateTransition を適用させる。
			PhoneApplicationPage page = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
			ITransition transitionElement = transition.GetTransition(page);
			// The lambda captures transitionElement so that it can stop that same transition once
			// it reports Completed.
			transitionElement.Completed += (d, x) => { transitionElement.Stop(); };
			transitionElement.Begin();

			// Stored only after an animation is started, so the next change is compared with this
			// orientation.
			_prevOrientation = current;
		}
	}

	/// <summary>
	/// アプリケーションのメイン画面クラス。
	/// </summary>
	public partial class MainPage : PhoneApplicationPage
	{
		// クラスフィールド
		private bool _isFirst = true;
		private BackKeyCancel _backKeyCancel = new BackKeyCancel();
		private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();
		private bool _isEditMode = false;
		/// <summary>
		/// Set by ModeChange and cleared only in its dispatcher callback; while it is true,
		/// NasList_SelectionChanged ignores every selection change.
		/// </summary>
		private bool _isModeChanging;	// View/Edit モードの切り替え、および項目のチェック状態変化は trrigered
		/// <summary>
		/// Stays null when feedback is disabled; in that case the Feedback menu item is removed, so
		/// FeedbackMenu_Click cannot run.
		/// </summary>
		private EmailComposeTask _emailTask;

		/// <summary>
		/// MainPage クラスのインスタンスを初期化します。
		/// </summary>
		public MainPage()
		{
			InitializeComponent();
			_backKeyCancel.Initialize();
		}

		/// <summary>
		/// このページへの遷移操作時に実行されるイベントハンドラです。
		/// </summary>
		/// <param name="e">使いません。</param>
		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			// 言語
			Language = System.Windows.Markup.XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

			// Turns the page back on after any earlier handler disabled it to block repeated taps
			// before navigating.
			IsEnabled = true;
			ApplicationBar.IsVisible = true;

			// ページ遷移制御のアクティブ化
			_backKeyCancel.NavigatedTo(e);
			_rotateTransitionExec.NavigatedTo();

			// コントロール生成後に実行する初期化処理
			if (_isFirst)
			{
				// 項目のビュー初期化
				var button = ApplicationBar.Buttons[0] as ApplicationBarIconButton;	// New ボタン
				button.Text = AppResources.BUTTON_NEW;
				button = ApplicationBar.Buttons[1] as ApplicationBarIconButton;	// Edit ボタン
				button.Text = AppResources.BUTTON_EDIT;
				// The Settings text is set while it is still MenuItems[1]; removing item 0 below
				// moves it to index 0. For this reason the setup runs only once, under _isFirst.
				var item = ApplicationBar.MenuItems[1] as ApplicationBarMenuItem;	// Settings メニュー
				item.Text = AppResources.MENU_SETTINGS;

				item = ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;    // Feedback メニュー
				if (App.Model.Config.FeedbackInfo.EnabledFeedback)
				{
					item.Text = AppResources.MENU_FEEDBACK;
					_emailTask = new EmailComposeTask();	// FeedBack メールの作成に使用
				}
				else
				{
					// The Feedback item is removed by index, so it must stay the first menu item.
					ApplicationBar.MenuItems.RemoveAt(0);                    
				}

				UpdateContentPanel();
				SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, 0);
				NasEditButton.IsEnabled = false;
				NasDeleteButton.IsEnabled = false;

				LayoutRoot.DataContext = App.Model.NasInfoList;

				// Subscribed only once. A second subscription would refresh the panels and write
				// the list twice for every change.
				App.Model.NasInfoList.Collection.CollectionChanged += NasInfo_CollectionChanged;
				_isFirst = false;
			}

			// NasInfoPage 等から戻ってきたときの処理
			var state = PhoneApplicationService.Current.State;
			// State.Contains with a KeyValuePair matches both key and value, so an entry is saved
			// only when Result is exactly Ok. When Mode is not Edit the entry is added as a new
			// one.
			if (state.ContainsKey("NasInfo"))
			{
				if (state.Contains(new KeyValuePair<string, object>("Result", "Ok")))
				{
					var item = (NasInfoItemViewModel)state["NasInfo"];
					if (!state.Contains(new KeyValuePair<string, object>("Mode", "Edit")))
					{	
						// 新規追加
						App.Model.NasInfoList.Collection.Add(item);
					}
					else
					{	
						// 編集
						int index = (int)state["Index"];
						// The edited copy is written into the existing item at the saved index.
						// This does not change the collection itself, so the explicit Write below
						// is needed.
						item.CopyTo(App.Model.NasInfoList.Collection[index]);
					}
					App.Model.NasInfoList.Write();
				}
				// ページ復元キーを削除
				state.Remove("Mode");
				state.Remove("Index");
				state.Remove("Result");
				state.Remove("NasInfo");
			}
			// Coming back to this page drops the current NAS selection, its session cookie and the
			// cached file list.
			App.Model.CurrentNasInfoIndex = -1;
			if (App.Model.CurrentNasInfoItem != null)
			{
				App.Model.CurrentNasInfoItem.SessionCookie = null;
				App.Model.CurrentNasInfoItem = null;
			}
			App.Model.CurrentFileInfoList.Clear();

			// Edit モードのときに遷移したら Edit モードをキャンセル
			if (_isEditMode)
				ModeChange(false);
		}


		#region その他のイベントハンドラ
		/// <summary>
		/// ローテーション遷移を行うためのイベントハンドラーです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
		{
			_rotateTransitionExec.Loaded(Orientation);
		}

		/// <summary>
		/// このページからの遷移操作時に実行されるイベントハンドラです。
		/// </summary>
		/// <param name="e">e.Uri 属性を使って遷移先の MVVM ページを調整することができます。</param>
		protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
		{
			base.OnNavigatingFrom(e);
			_rotateTransitionExec.NavigatingFrom();
		}

		/// <summary>
		/// このページから遷移したときに実行されるイベントハンドラです。
		/// </summary>
		/// <param name="e">使いません。</param>
		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
		}

		/// <summary>
		/// バックキーが押されたときに実行されるイベントハンドラです。
		/// </summary>
		/// <param name="e">Cancel に true を指定すると遷移中止します。</param>
		protected override void OnBackKeyPress(CancelEventArgs e)
		{
			base.OnBackKeyPress(e);
			// When the helper returns true, this handler does nothing more.
			if (_backKeyCancel.BackKeyPress(e))
				return;

			// 遷移中はキャンセル
			if (!IsEnabled)
			{
				e.Cancel = true;
				return;
			}

			// Edit モードのときはボタン連打から保護するため遷移キャンセル
			if (_isEditMode)
			{
				// In edit mode, Back leaves edit mode instead of leaving the page.
				e.Cancel = true;
				ModeChange(false);
				return;
			}

			// ボタン連打防止
			IsEnabled = false;
			ApplicationBar.IsVisible = false;
		}

		/// <summary>
		/// ページの向きが変わったときに実行されるイベントハンドラです。
		/// </summary>
		/// <param name="e">ローテーション遷移に使用します。</param>
		protected override void OnOrientationChanged(OrientationChangedEventArgs e)
		{
			base.OnOrientationChanged(e);

			// Edit モード中なら
			if (_isEditMode)
			{
				// アクションパネルの見た目を調整する
				ViewActionPanel(true);
			}

			_rotateTransitionExec.OrientationChanged(e);
		}
		#endregion

		#region 更新イベントハンドラ
		/// <summary>
		/// アプリで使用する NAS 設定情報のリストが変更されたときに呼ばれるイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NasInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// 表示の更新
			UpdateContentPanel();
			// 設定ファイル (xml) に内容を保存
			App.Model.NasInfoList.Write();
		}

		/// <summary>
		/// NAS 設定情報一覧の選択状態が変化したときに呼ばれるイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NasList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// edit モードの切り替え、および項目のチェック状態変化のため無視
			if (_isModeChanging)
				return;

			// Edit モードのとき
			if (_isEditMode)
			{
				// 選択項目数によりボタンの使用可否を切り替え
				int count = NasList.SelectedItems.Count;
				// Example: one selected item enables both Edit and Delete, two items enable only
				// Delete, and none enables neither.
				SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, count);
				NasEditButton.IsEnabled = (count == 1);
				NasDeleteButton.IsEnabled = (count != 0);
				return;
			}

			// 選択された
			if (NasList.SelectedIndex != -1)
			{
				// 選択した項目のインデックスを保存
				App.Model.CurrentNasInfoIndex = NasList.SelectedIndex;
				// 選択解除
				NasList.SelectedIndex = -1;

				// ボタン連打防止
				IsEnabled = false;
				ApplicationBar.IsVisible = false;
				
				// 選択した項目の NAS 情報を取得
				var item = (NasInfoItemViewModel)e.AddedItems[0];
				App.Model.CurrentNasInfoItem = item;
				// ref パスの場合
				if (item.RegistType != NasInfoItemViewModel.NasRegistType.SharedNasUrl)
				{
					// アクセスURL 共用フォルダ取得ページに遷移
					this.NavigationService.Navigate(new Uri("/SharedFoldersPage.xaml", UriKind.Relative));
				}
				else
				{
					// 遷移しないので、画面を使えるように戻す
					IsEnabled = true;
					ApplicationBar.IsVisible = true;
				}
			}
		}
		#endregion
		#region ボタン・メニューイベントハンドラ
		/// <summary>
		/// New ボタンのイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NewButton_Click(object sender, EventArgs e)
		{
			// ボタン連打防止
			IsEnabled = false;
			ApplicationBar.IsVisible = false;

			// 新規追加の準備 (ページ復元に必要な情報を渡す)
			PhoneApplicationService.Current.State["NasInfo"] = new NasInfoItemViewModel();
			// NasInfoPage に遷移
			NavigationService.Navigate(new Uri("/NasInfoPage.xaml", UriKind.Relative));
		}

		/// <summary>
		/// Edit ボタンのイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditButton_Click(object sender, EventArgs e)
		{
			// Edit モードに切り替え
			ModeChange(true);
		}

		/// <summary>
		/// Settings メニューのイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SettingsMenu_Click(object sender, EventArgs e)
		{
			// ボタン連打防止
			IsEnabled = false;
			ApplicationBar.IsVisible = false;
			// 設定ページに遷移
			NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
		}

		/// <summary>
		/// Feedback メニューのイベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FeedbackMenu_Click(object sender, EventArgs e)
		{
			_emailTask.To = App.Model.Config.FeedbackInfo.FeedbackMailTo;	// あて先
			_emailTask.Subject = AppResources.SUBJECT_FEEDBACK;				// 件名
			_emailTask.Show();	// email 作成画面を表示
		}
		#endregion

		#region Edit モード時のボタン
		/// <summary>
		/// NAS Edit ボタンのイベントハンドラです (Edit モード時)。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NasEditButton_Click(object sender, RoutedEventArgs e)
		{
			// ボタン連打防止
			IsEnabled = false;
			ApplicationBar.IsVisible = false;

			// 編集の準備
			PhoneApplicationService.Current.State["Mode"] = "Edit";	// Edit モード
			PhoneApplicationService.Current.State["Index"] = NasList.SelectedIndex;	// 編集中の項目番号を記録しておく
			// A copy is passed so that the list item changes only when an Ok result is copied back
			// at the saved Index.
			PhoneApplicationService.Current.State["NasInfo"] = new NasInfoItemViewModel((NasInfoItemViewModel)NasList.SelectedItem);	// 編集する NAS 情報
			// NasInfoPage に遷移
			NavigationService.Navigate(new Uri("/NasInfoPage.xaml", UriKind.Relative));
			ActionPanel.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// NAS Delete ボタンのイベントハンドラです (Edit モード時)。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NasDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			var ret = MessageBox.Show(AppResources.TEXT_DELETENASINFO, AppResources.CAPTION_DELETE, MessageBoxButton.OKCancel);
			if (ret != MessageBoxResult.OK)
				return;

			// リストから選択された項目を削除する
			List<NasInfoItemViewModel> deleteItems=new List<NasInfoItemViewModel>();
			foreach (NasInfoItemViewModel item in NasList.SelectedItems)
				deleteItems.Add(item);
			foreach (var item in deleteItems )
				App.Model.NasInfoList.Collection.Remove(item);

			// Each Remove already causes a write through CollectionChanged; this call writes once
			// more after the last removal.
			App.Model.NasInfoList.Write();	// 保存

			// ページモードを更新
			ModeChange(false);
		}

		#endregion

		/// <summary>
		/// NAS リストの表示を更新します。
		/// </summary>
		private void UpdateContentPanel()
		{
			// ボタン使用可否
			var button = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
			// On an empty list the Edit button is disabled and the message panel replaces the
			// list.
			if (App.Model.NasInfoList.Collection.Count > 0)
			{
				button.IsEnabled = true;
				ContentPanel.Visibility = Visibility.Visible;
				MessagePanel.Visibility = Visibility.Collapsed;
			}
			else
			{
				button.IsEnabled = false;
				ContentPanel.Visibility = Visibility.Collapsed; ;
				MessagePanel.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// View モード / Edit モードを切り替えます。
		/// </summary>
		/// <param name="isEdit">Edit モードの場合に true です。</param>
		private void ModeChange(bool isEdit)
		{
			// チェックボックスのイベントハンドラ実行を抑止
			_isModeChanging = true;

			if (!isEdit)
			{
				// チェックボックスを消す前に選択解除
				NasList.SelectedItems.Clear();	// List を操作している最中に選択項目を外すと InvaliedOperationException になる
				NasList.IsReorderEnabled = false;
			}
			else
			{
				// チェックボックスを表示するボタンの状態を調べる
				int count = NasList.SelectedItems.Count;
				SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, count);
				NasEditButton.IsEnabled = (count == 1);
				NasDeleteButton.IsEnabled = (count != 0);

                NasList.IsReorderEnabled = true;

				ApplicationBar.IsVisible = false;
			}

			// The layout change, the new _isEditMode value and the release of _isModeChanging run
			// on a later dispatcher pass, so selection events raised in between still see
			// _isModeChanging as true.
			Dispatcher.BeginInvoke(() =>
			{
				ViewActionPanel(isEdit);
				if (!isEdit)
					ApplicationBar.IsVisible = true;
				_isEditMode = isEdit;

				_isModeChanging = false;
			});

		}

		/// <summary>
		/// ビュー (Edit/Normal) に合わせて各部品を調整します。
		/// </summary>
		/// <param name="isEdit"></param>
		private void ViewActionPanel(bool isEdit)
		{
			// Portrait puts the panel in row 2 under the list. LandscapeLeft puts it in a
			// 160-pixel right column that spans all three rows. Any other orientation puts it in a
			// 160-pixel left column.
			if (isEdit)
			{
				// 画面の向きに応じて ActionPanel の表示位置を切り替え
				if (Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
				{
					LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
					LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
					Grid.SetRow(ActionPanel, 2);
					Grid.SetColumn(ActionPanel, 1);
					Grid.SetRowSpan(ActionPanel, 1);
				}
				else if(Orientation==PageOrientation.LandscapeLeft)
				{
					LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
					LayoutRoot.ColumnDefinitions[2].Width = new GridLength(160);
					Grid.SetRow(ActionPanel, 0);
					Grid.SetColumn(ActionPanel, 2);
					Grid.SetRowSpan(ActionPanel, 3);
				}
				else
				{
					LayoutRoot.ColumnDefinitions[0].Width = new GridLength(160);
					LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
					Grid.SetRow(ActionPanel, 0);
					Grid.SetColumn(ActionPanel, 0);
					Grid.SetRowSpan(ActionPanel, 3);
				}
				ActionPanel.Visibility = Visibility.Visible;
				NasList.SelectionMode = SelectionMode.Multiple;
			}
			else
			{
				// 常に
				if (Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
				{
					LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
					LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
					Grid.SetRow(ActionPanel, 2);
					Grid.SetColumn(ActionPanel, 1);
					Grid.SetRowSpan(ActionPanel, 1);
				}
				else if (Orientation == PageOrientation.LandscapeLeft)
				{
					LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
					LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
					Grid.SetRow(ActionPanel, 0);
					Grid.SetColumn(ActionPanel, 2);
					Grid.SetRowSpan(ActionPanel, 3);
				}
				else
				{
					LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
					LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
					Grid.SetRow(ActionPanel, 0);
					Grid.SetColumn(ActionPanel, 0);
					Grid.SetRowSpan(ActionPanel, 3);
				}
				ActionPanel.Visibility = Visibility.Collapsed;
				NasList.SelectionMode = SelectionMode.Single;
			}
		}
	}
}
