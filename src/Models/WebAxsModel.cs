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
			IDictionary<string, object> pmanState = PhoneApplicationService.Current.State;
			if ( pmanState.ContainsKey( "CurrentNasInfoIndex" ) )
			{
				CurrentNasInfoIndex = (int)pmanState["CurrentNasInfoIndex"];
			}
			if ( pmanState.ContainsKey( "CurrentNasInfoItem" ) )
			{
				CurrentNasInfoItem = ( NasInfoItemViewModel )pmanState["CurrentNasInfoItem"];
			}
			if ( pmanState.ContainsKey( "CurrentNasInfoItem.SessionCookie" ) && CurrentNasInfoItem != null )
			{
				CurrentNasInfoItem.SessionCookie = (Cookie)pmanState["CurrentNasInfoItem.SessionCookie"];
			}
			if ( pmanState.ContainsKey( "CurrentFileInfoList" ) )
			{
				CurrentFileInfoList = ( List < FileInfoListViewModel > )pmanState["CurrentFileInfoList"];
			}
			if ( pmanState.ContainsKey( "SelectFileInfo" ) )
			{
				SelectFileInfo = ( FileInfoListViewModel )pmanState["SelectFileInfo"];
			}
			if ( pmanState.ContainsKey( "CurrentFilePivotIndex" ) )
			{
				CurrentFilePivotIndex = (int)pmanState["CurrentFilePivotIndex"];
			}
			if ( pmanState.ContainsKey( "CurrentPicturesInfo" ) )
			{
				CurrentPicturesInfo = ( PicturesViewModel )pmanState["CurrentPicturesInfo"];
			}
		}

		public void Deactivated()
		{
			IDictionary<string, object> pmanState = PhoneApplicationService.Current.State;
			pmanState["CurrentNasInfoIndex"] = CurrentNasInfoIndex;
			pmanState["CurrentNasInfoItem"] = CurrentNasInfoItem;
			if ( CurrentNasInfoItem != null )
			{
				pmanState["CurrentNasInfoItem.SessionCookie"] = CurrentNasInfoItem.SessionCookie;
			}
			pmanState["CurrentFileInfoList"] = CurrentFileInfoList;
			pmanState["SelectFileInfo"] = SelectFileInfo;
			pmanState["CurrentFilePivotIndex"] = CurrentFilePivotIndex;
			pmanState["CurrentPicturesInfo"] = CurrentPicturesInfo;
			if ( CurrentNasConnection != null )
			{
				CurrentNasConnection.Dispose();
			}
		}

		public void Closing()
		{
			IDictionary<string, object> pmanState = PhoneApplicationService.Current.State;
			pmanState.Remove( "CurrentNasInfoIndex" );
			pmanState.Remove( "CurrentNasInfoItem" );
			pmanState.Remove( "CurrentNasInfoItem.SessionCookie" );
			pmanState.Remove( "CurrentFileInfoList" );
			pmanState.Remove( "SelectFileInfo" );
			pmanState.Remove( "CurrentFilePivotIndex" );
			pmanState.Remove( "CurrentPicturesInfo" );
		}
	}
}
