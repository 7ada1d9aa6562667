/*
 * Lets the user browse folders on the current NAS connection and choose one, then returns the
 * choice to the previous page through PhoneApplicationService state under "Result" and
 * "SelectPath". Each folder change puts a fresh empty list model in the shared App.Model slot,
 * shows the progress overlay and queues a two-step chain: a connection confirmation, whose success
 * invokes the folder-list fetch. A fetched list becomes the page's data context, and on any
 * failure the page returns to the list still on screen. The path and depth are saved into the
 * shared model when leaving, so coming back shows the cached list without a new fetch.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WebAxsW.Controls;
using WebAxsW.Models;
using WebAxsW.Net;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone;
using System.Windows.Navigation;
using System.ComponentModel;
using WebAxsW.Resources;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace WebAxsW
{
    public partial class SelectFolderPage : PhoneApplicationPage
    {
        private WebAxsW.ViewModels.NasInfoItemViewModel NasInfo
        {
            get { return App.Model.CurrentNasInfoItem; }
        }

        private WebAxsW.Models.NasConnection NasConn
        {
            get { return App.Model.CurrentNasConnection; }
        }

        /// <summary>
        /// Shared through App.Model; null tells OnNavigatedTo that nothing is cached and a fetch
        /// must start.
        /// </summary>
        private WebAxsW.ViewModels.FileInfoListViewModel SelectFileInfo
        {
            get { return App.Model.SelectFileInfo; }
            set { App.Model.SelectFileInfo = value; }
        }

        /// <summary>
        /// Set while leaving, so finish handlers of commands still in flight drop their results;
        /// OnNavigatedTo clears it.
        /// </summary>
        private bool _isDisconnecting = false;
        private string _srcPath;
        /// <summary>
        /// Depth taken from the "index" query value; _currentIndex rises by one on entering a
        /// subfolder and falls by one on Up, and depth 0 disables Up and Paste.
        /// </summary>
        private int _srcIndex;
        private string _currentPath;
        private int _currentIndex;
        /// <summary>
        /// Found inside ListView the first time a list loads, then reused to scroll every new list
        /// back to the top.
        /// </summary>
        private ScrollViewer _scrollViewer;

        private bool _isFirst = true;
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        // コンストラクタ
        public SelectFolderPage()
        {
            InitializeComponent();
            _backKeyCancel.Initialize();
        }

        // ページに移動したときに実行されます。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);
            IsEnabled = true;

            // バックキーキャンセルの初期化
            _backKeyCancel.NavigatedTo(e);

            // 画面回転エフェクトの初期化
            _rotateTransitionExec.NavigatedTo();

            var state = PhoneApplicationService.Current.State;

            _isDisconnecting = false;
            bool isStarting = false;

            // Only on the first arrival: labels, the source from the query string and the default
            // result are set once, so returning from another page keeps the browsed position.
            if (_isFirst)
            {
                var upButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                upButton.Text = AppResources.BUTTON_UP;
                var pasteButton = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                pasteButton.Text = AppResources.BUTTON_PASTE;
                pasteButton.IsEnabled = false;
                var cancelButton = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
                cancelButton.Text = AppResources.BUTTON_CANCEL;

                var query = NavigationContext.QueryString;
                // The query must carry "index" and "path"; int.Parse throws if "index" is missing
                // or not a number.
                _srcIndex = int.Parse(query["index"]);
                _srcPath = HttpWebClientBase.UnescapePath(query["path"]);
                _currentIndex = _srcIndex;
                _currentPath = _srcPath;

                // The title is the last path segment, e.g. "/docs/img" gives "img".
                var pathList = _srcPath.Split('/');
                ApplicationTitle.Text = pathList[pathList.Length - 1];

                // Default answer for the caller; only Paste replaces it with "Ok", so Cancel and
                // the back key both report "Cancel".
                state["Result"] = "Cancel";

                _isFirst = false;
            }

            // Nothing cached, so fetch the current path; BeginInvoke starts the chain after this
            // handler returns.
            if (SelectFileInfo == null)
            {
                SelectFileInfo = new WebAxsW.ViewModels.FileInfoListViewModel();
                isStarting = true;
                ViewProgress(true);
                Dispatcher.BeginInvoke(() =>
                {
                    Confirmation_Start(FileInfoList_Start, _currentPath, true);
                });
            }
            else
            {
                // A cached list is shown as is, at the position OnNavigatingFrom saved into it.
                _currentPath = SelectFileInfo.Path;
                _currentIndex = SelectFileInfo.Index;
                UpdateApplicationBar();

                if (_currentPath == "/")
                {
                    ApplicationTitle.Text = NasInfo.NasName;
                }
                else
                {
                    var pathList = _currentPath.Split('/');
                    ApplicationTitle.Text = pathList[pathList.Length - 1];
                }

                if (!SelectFileInfo.HasSubCollection)
                {
                    SelectFileInfo.SetSubCollection(true, false, false);
                }

                LayoutRoot.DataContext = SelectFileInfo;
            }

            // While a fetch is starting the bar stays hidden; the finish handlers show it again.
            if (!isStarting)
            {
                ApplicationBar.IsVisible = true;
            }
        }

        // フレックス画面（アプリケーションの最上位の要素）にバインドされた読み込みイベントハンドラ
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // 画面回転エフェクトの処理
            _rotateTransitionExec.Loaded(Orientation);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // 画面回転エフェクトの処理
            _rotateTransitionExec.NavigatingFrom();

            // Set before Disconnect so handlers that finish during the disconnect ignore their
            // results.
            _isDisconnecting = true;

            NasConn.Disconnect();

            // Saved into the shared model, which OnNavigatedTo reads back on return.
            SelectFileInfo.Path = _currentPath;
            SelectFileInfo.Index = _currentIndex;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Waits for the disconnect begun in OnNavigatingFrom, then hides any overlay left from
            // an unfinished fetch.
            NasConn.WaitDisconnected();

            ProgressGrid.Visibility = Visibility.Collapsed;
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // 前画面の画像が表示されるのを防ぐ処理
            if (_backKeyCancel.BackKeyPress(e))
            {
                return;
            }

            // A disabled page with no overlay is already leaving through Paste, Cancel or an
            // earlier back press, so further presses are cancelled; with the overlay up, IsEnabled
            // is also false but the press is let through and leaves mid-fetch.
            if (!IsEnabled && ProgressGrid.Visibility== Visibility.Collapsed)
            {
                e.Cancel = true;
                return;
            }

            // Marks the page as leaving for the check above.
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
        }

        // ページの向きが変更されたときに呼び出されます。
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            // 画面回転エフェクトの処理
            _rotateTransitionExec.OrientationChanged(e);
        }

        // フォルダーを選択時の処理
        private void FolderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection is reset at once so the same folder can be tapped again; the reset fires
            // this handler with index -1, which the check skips.
            if (ListView.SelectedIndex != -1)
            {
                ListView.SelectedIndex = -1;
                var fileInfoItem = (WebAxsW.ViewModels.FileInfoItemViewModel)e.AddedItems[0];
                // Files cannot be entered; only folders change the position.
                if (!fileInfoItem.IsDirectory)
                {
                    return;
                }
                // Avoids a double slash at the root: "/" plus "docs" gives "/docs", while "/docs"
                // plus "img" gives "/docs/img".
                if (_currentPath[_currentPath.Length - 1] != '/')
                {
                    _currentPath += "/";
                }
                _currentPath += fileInfoItem.Name;
                _currentIndex++;
                UpdateApplicationBar();
                ApplicationTitle.Text = fileInfoItem.Name;

                // A fresh empty model marks the list as not loaded; if the fetch fails,
                // RestoreFolder takes back the one on screen.
                SelectFileInfo = new WebAxsW.ViewModels.FileInfoListViewModel();
                ViewProgress(true);
                Dispatcher.BeginInvoke(() =>
                {
                    Confirmation_Start(FileInfoList_Start, _currentPath, true);
                });
            }
        }

        // 上へボタンの処理
        private void UpButton_Click(object sender, EventArgs e)
        {
            // Cuts the last segment: "/docs/img" becomes "/docs", and "/docs" becomes "" which is
            // turned into "/".
            var index = _currentPath.LastIndexOf('/');
            _currentPath = _currentPath.Substring(0, index);

            if (_currentPath.Length == 0)
            {
                _currentPath = "/";
            }
            _currentIndex--;
            UpdateApplicationBar();

            if (_currentPath == "/")
            {
                ApplicationTitle.Text = NasInfo.NasName;
            }
            else
            {
                var pathList = _currentPath.Split('/');
                ApplicationTitle.Text = pathList[pathList.Length - 1];
            }

            SelectFileInfo = new WebAxsW.ViewModels.FileInfoListViewModel();
            ViewProgress(true);
            Dispatcher.BeginInvoke(() =>
            {
                Confirmation_Start(FileInfoList_Start, _currentPath, true);
            });
        }

        // 貼り付けボタンの処理
        private void PasteButton_Click(object sender, EventArgs e)
        {
            // Input is blocked before going back so a second tap or back press does nothing.
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            state["Result"] = "Ok";
            state["SelectPath"] = _currentPath;
            NavigationService.GoBack();
        }

        // キャンセルボタンの処理
        private void CancelButton_Click(object sender, EventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            NavigationService.GoBack();
        }

        /// <summary>
        /// Without a network the chain stops here and, when doAfterErrorProcess is set, shows the
        /// message after restoring the shown folder. Otherwise the continuation and its parameter
        /// ride on the confirmation command, and Confirmation_Finished invokes them on success.
        /// </summary>
        private void Confirmation_Start(NasConnectionCommand.NextProcessDelegate nextProcess, object nextProcessParam, bool doAfterErrorProcess)
        {
            string message;
            if (!NasConn.IsNetworkAvailable(out message))
            {
                if (doAfterErrorProcess)
                {
                    ViewProgress(false);
                    RestoreFolder();
                    MessageBox.Show(message, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                }
                return;
            }

            var command = NasConn.Confirmation_GetCommand();
            command.NasConnectionFinished += Confirmation_Finished;
            command.NextProcess = nextProcess;
            command.NextProcessParam = nextProcessParam;
            command.DoAfterErrorProcess = doAfterErrorProcess;
            NasConn.Confirmation_Execute(command);
        }

        private void Confirmation_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // Once leaving, results are dropped without calling Command_Finished.
            if (_isDisconnecting)
            {
                return;
            }

            Dispatcher.BeginInvoke(() =>
            {
                // While the page is active, Command_Finished is queued for every result, success
                // or failure.
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                var nextProcess = command.NextProcess;
                if (nextProcess != null)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        nextProcess.Invoke(command.NextProcessParam);
                    });
                }
            }
            else
            {
                // Failures are shown only when DoAfterErrorProcess was set; every call in this
                // page sets it.
                if (command.DoAfterErrorProcess)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        RestoreFolder();
                        MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                        ApplicationBar.IsVisible = true;
                    });
                }
            }
        }

        /// <summary>
        /// Continuation run after a successful confirmation; param is the folder path passed to
        /// Confirmation_Start.
        /// </summary>
        private void FileInfoList_Start(object param)
        {
            var path = (string)param;
            var command = NasConn.FileInfoList_GetCommand();
            command.NasConnectionFinished += FileInfoList_Finished;
            NasConn.FileInfoList_Execute(command, path, false, false);
        }

        private void FileInfoList_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            if (_isDisconnecting)
            {
                return;
            }

            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // Stored in the shared model right away, so a later return to the page finds it
                // cached.
                SelectFileInfo = e.FileInfoList;

                // The rebinding runs two dispatcher passes later, after the Command_Finished call
                // queued above.
                Dispatcher.BeginInvoke(() =>
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        //ローカル変数にListを取る方法だと効果はあったが直りきらなかったので、
                        //StackPanel、Grid経由でバインドままで強制更新を行うと画面表示が安定するようになりました。
                        LayoutRoot.DataContext = null;
                        LayoutRoot.DataContext = e.FileInfoList;
                        // Stamps the list with its position, which RestoreFolder and a later
                        // OnNavigatedTo read back.
                        e.FileInfoList.Path = _currentPath;
                        e.FileInfoList.Index = _currentIndex;

                        if (_scrollViewer == null)
                        {
                            _scrollViewer = ListView.FindChild<ScrollViewer>();
                        }
                        // Every new folder starts at the top instead of keeping the previous
                        // offset.
                        _scrollViewer.ScrollToVerticalOffset(0);

                        ViewProgress(false);

                        // The bar appears one pass after the overlay is removed.
                        Dispatcher.BeginInvoke(() =>
                        {
                            ApplicationBar.IsVisible = true;
                        });
                    });
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    RestoreFolder();
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                });
            }
        }

        // 一覧の取得に失敗したときは、表示中の一覧のフォルダーに戻す
        private void RestoreFolder()
        {
            // The data context still holds the last list that loaded, while SelectFileInfo and the
            // position fields already point at the target that failed; this sets them back. If no
            // list was ever shown, as when the first fetch fails, it returns and the fields stay
            // on the target.
            var shown = LayoutRoot.DataContext as WebAxsW.ViewModels.FileInfoListViewModel;
            if (shown == null)
            {
                return;
            }
            SelectFileInfo = shown;
            _currentPath = shown.Path;
            _currentIndex = shown.Index;
            UpdateApplicationBar();

            var pathList = _currentPath.Split('/');
            // The root shows the NAS name; any other folder shows its last segment.
            ApplicationTitle.Text = (_currentPath == "/") ? NasInfo.NasName : pathList[pathList.Length - 1];
        }

        // アプリケーションバーの更新
        private void UpdateApplicationBar()
        {
            var upButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            upButton.Text = AppResources.BUTTON_UP;
            var pasteButton = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            pasteButton.Text = AppResources.BUTTON_PASTE;

            // At depth 0 both Up and Paste are off; below it Up is on, and Paste is on only away
            // from the source folder, e.g. standing in the source itself leaves Paste off.
            if (_currentIndex == 0)
            {
                upButton.IsEnabled = false;
                pasteButton.IsEnabled = false;
            }
            else
            {
                upButton.IsEnabled = true;
                if (string.Compare(_currentPath, _srcPath) == 0)
                {
                    pasteButton.IsEnabled = false;
                }
                else
                {
                    pasteButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Showing dims both panels, hides the bar and blocks input; hiding restores input and
        /// opacity but leaves the bar hidden, so callers show it themselves.
        /// </summary>
        private void ViewProgress(bool isVisible)
        {
            if (isVisible)
            {
                ApplicationBar.IsVisible = false;
                TitlePanel.Opacity = 0.5;
                ContentPanel.Opacity = 0.5;
                IsEnabled = false;

                ProgressGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ProgressGrid.Visibility = Visibility.Collapsed;

                IsEnabled = true;
                ContentPanel.Opacity = 1;
                TitlePanel.Opacity = 1;
            }
        }
    }
}
