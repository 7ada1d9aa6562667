/*
 * Holds the app-wide state that pages share: configuration, settings, the stored list of NAS
 * entries, the selected entry with its live connection, the stack of folder listings and the
 * picture view. Deactivated copies these values into the phone's transient application state,
 * Activated reads back whichever keys are present, and Closing removes them all, so they last
 * through deactivation but not past closing. Launching does nothing. The index properties use -1
 * to mean nothing selected.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;
using Microsoft.Phone.Shell;
using WebAxsW.ViewModels;

namespace WebAxsW.Models
{
	public class WebAxsModel
	{
		public Config Config { get; private set; }
		public SettingsViewModel Settings { get; private set; }
		public NasInfoListViewModel NasInfoList { get; private set; }
		public NasConnection CurrentNasConnection { get; private set; }
		public int CurrentNasInfoIndex { get; set; }

		private NasInfoItemViewModel _currentNasInfoItem;
		/// <summary>
		/// Setting this replaces the connection: any existing NasConnection is disposed and
		/// cleared, then a new one is built for a non-null value. CurrentNasConnection is therefore
		/// null only when no item is set, and assigning the same item again still gives a fresh
		/// connection.
		/// </summary>
		public NasInfoItemViewModel CurrentNasInfoItem
		{
			get { return _currentNasInfoItem; }
			set
			{
				_currentNasInfoItem = value;
				if ( CurrentNasConnection != null )
				{
					CurrentNasConnection.Dispose();
					CurrentNasConnection = null;
				}
				if ( value != null )
				{
					CurrentNasConnection = new NasConnection( value );
				}
			}
		}
		public List<FileInfoListViewModel> CurrentFileInfoList { get; private set; }
		public FileInfoListViewModel SelectFileInfo { get; set; }
		public int CurrentFilePivotIndex { get; set; }
		public bool IsRestoreFilePivotIndex { get; set; }
		public PicturesViewModel CurrentPicturesInfo { get; set; }

		public WebAxsModel()
		{
			Config = new Config();
			Settings = new SettingsViewModel();
			NasInfoList = new NasInfoListViewModel().Read();
			CurrentNasInfoIndex = -1;
			CurrentFileInfoList = new List<FileInfoListViewModel>();
			CurrentFilePivotIndex = -1;
			IsRestoreFilePivotIndex = false;
		}

		public void Launching()
		{
		}

		public void Activated()
		{
			IDictionary<string, object> state = PhoneApplicationService.Current.State;
			if ( state.ContainsKey( "CurrentNasInfoIndex" ) )
			{
				CurrentNasInfoIndex = (int)state["CurrentNasInfoIndex"];
			}
			if ( state.ContainsKey( "CurrentNasInfoItem" ) )
			{
				// This goes through the setter, so restoring the item also opens a new connection
				// for it.
				CurrentNasInfoItem = ( NasInfoItemViewModel )state["CurrentNasInfoItem"];
			}
			// This runs after the item is restored, so the cookie lands on that item; with no item
			// it is skipped.
			if ( state.ContainsKey( "CurrentNasInfoItem.SessionCookie" ) && CurrentNasInfoItem != null )
			{
				CurrentNasInfoItem.SessionCookie = (Cookie)state["CurrentNasInfoItem.SessionCookie"];
			}
			if ( state.ContainsKey( "CurrentFileInfoList" ) )
			{
				CurrentFileInfoList = ( List < FileInfoListViewModel > )state["CurrentFileInfoList"];
			}
			if ( state.ContainsKey( "SelectFileInfo" ) )
			{
				SelectFileInfo = ( FileInfoListViewModel )state["SelectFileInfo"];
			}
			if ( state.ContainsKey( "CurrentFilePivotIndex" ) )
			{
				CurrentFilePivotIndex = (int)state["CurrentFilePivotIndex"];
			}
			if ( state.ContainsKey( "CurrentPicturesInfo" ) )
			{
				CurrentPicturesInfo = ( PicturesViewModel )state["CurrentPicturesInfo"];
			}
		}

		public void Deactivated()
		{
			IDictionary<string, object> state = PhoneApplicationService.Current.State;
			state["CurrentNasInfoIndex"] = CurrentNasInfoIndex;
			state["CurrentNasInfoItem"] = CurrentNasInfoItem;
			if ( CurrentNasInfoItem != null )
			{
				// The cookie is stored only when an item exists, matching the check in Activated.
				state["CurrentNasInfoItem.SessionCookie"] = CurrentNasInfoItem.SessionCookie;
			}
			state["CurrentFileInfoList"] = CurrentFileInfoList;
			state["SelectFileInfo"] = SelectFileInfo;
			state["CurrentFilePivotIndex"] = CurrentFilePivotIndex;
			state["CurrentPicturesInfo"] = CurrentPicturesInfo;
			if ( CurrentNasConnection != null )
			{
				CurrentNasConnection.Dispose();
			}
		}

		/// <summary>
		/// Removes every key that Deactivated writes, so a later start finds none of them.
		/// </summary>
		public void Closing()
		{
			IDictionary<string, object> state = PhoneApplicationService.Current.State;
			state.Remove( "CurrentNasInfoIndex" );
			state.Remove( "CurrentNasInfoItem" );
			state.Remove( "CurrentNasInfoItem.SessionCookie" );
			state.Remove( "CurrentFileInfoList" );
			state.Remove( "SelectFileInfo" );
			state.Remove( "CurrentFilePivotIndex" );
			state.Remove( "CurrentPicturesInfo" );
		}
	}
}
