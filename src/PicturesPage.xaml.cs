using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using WebAxsW.Models;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using WebAxsW.Net;
using System.IO;
using System.Windows.Media.Imaging;

namespace WebAxsW
{
    /// <summary>
    /// 画像表示ページ
    /// </summary>
    public partial class PicturesPage : PhoneApplicationPage
    {
        #region -- 定数 ------------------------
        // 画像 拡大制限
        private const double MAX_IMAGEZOOM = 3.0;
        // パネル間のマージン
        private const double MARGIN_PANELWIDTH = 20.0;
        // 画像表示時 ドラッグAction 範囲外動作量
        private const double OUTSIZE_DRAGDELTA = 20.0;
        // フリック終了連結Animation終了最大時間 ※フリック早い場合は最大時間で連結終了する
        private const double MAXTIME_FLICK = 3.0;
        #endregion --------------------

        #region -- プロパティ ショートカット ---
        private NasInfoItemViewModel NasInfo
        {
            get
            {
                return App.Model.CurrentNasInfoItem;
            }
        }
        /// <summary>
        /// Shared connection object used for every confirmation, thumbnail and picture command on
        /// this page; it is disconnected in OnNavigatingFrom and waited on in OnNavigatedFrom.
        /// </summary>
        private NasConnection NasConn
        {
            get
            {
                return App.Model.CurrentNasConnection;
            }
        }
        /// <summary>
        /// Pictures of the list entry chosen by _index, which must already hold the query-string
        /// value. Every value in PicturesInfo.FileInfoIndex is an index into this collection.
        /// </summary>
        private FileInfoListViewModel.ItemCollection FileInfoCollection
        {
            get
            {
                return App.Model.CurrentFileInfoList[_index].Pictures;
            }
        }
        /// <summary>
        /// Kept on App.Model rather than in a field, so slot contents, positions and connection
        /// records survive leaving and returning to the page; OnNavigatedTo builds a new one only
        /// when this is null.
        /// </summary>
        private PicturesViewModel PicturesInfo
        {
            get
            {
                return App.Model.CurrentPicturesInfo;
            }
            set
            {
                App.Model.CurrentPicturesInfo = value;
            }
        }
        #endregion -------------------------

        // ページが初回表示であることを覚えておく
        private bool _isFirst = true;
        // 切断中であることを覚えておく
        private bool _isDisconnecting;
        // ファイルパスを覚えておく
        private string _path;
        // DirectoryInfoListのインデックスを覚えておく
        private int _index;
        // 表示開始画像のインデックスを覚えておく
        private int _startPictureIndex;
        // BackKeyの挙動
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();

        // SingleTapTimer
        private DispatcherTimer _singleTapTimer;
        /// <summary>
        /// Set by Tap and cleared by DoubleTap; SingleTapTimer_Tick toggles the bars only while it
        /// is still set, so a second tap within the timer interval cancels the single-tap action.
        /// </summary>
        private bool _isSingleTap = false;

        // 画面回転Animation実行
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        // Slideshow
        private DispatcherTimer _slideshowTimer;
        /// <summary>
        /// True from SlideshowButton_Click until StopSlideshow; while set, CenterPictureProc
        /// restarts the slideshow timer after each successful load and any new gesture ends the
        /// slideshow.
        /// </summary>
        private bool _isSlideshow = false;

        // 取得予定のThumbnailFileInfoItem
        private List<FileInfoItemViewModel> _getThumbItem = new List<FileInfoItemViewModel>();

        // 表示ブロック
        private List<Grid> _panelList = new List<Grid>();
        // 表示画像
        private List<Image> _imageList = new List<Image>();

        // パネルへのフリック
        private Storyboard _flipPictureSb;
        /// <summary>
        /// Pan animation started by SingleViewFlick in zoomed mode; kept so GestureBegin and
        /// OnNavigatingFrom can stop it, and cleared when it completes.
        /// </summary>
        private Storyboard _flickPictureSb;
        /// <summary>
        /// True when the current gesture began by stopping a running pan animation; Tap then
        /// ignores the touch, so halting an image's glide does not also toggle the bars.
        /// </summary>
        private bool _isFlickStop = false;

        // GestureCnacel
        private bool _gestureCancel = false;
        /// <summary>
        /// Set in GestureBegin only while no flip is running (_gestureCancel, set by FlipPicture,
        /// is false) and not in slideshow; every tap, drag, flick and pinch handler ignores events
        /// that arrive without it, and GestureCompleted clears it.
        /// </summary>
        private bool _gestureBegin = false;

        // パネルサイズ
        private double _panelWidth = 0;
        /// <summary>
        /// Size of the content area, copied from ContentPanel in ContentPanel_SizeChanged;
        /// _panelWidth decides whether a drag went past half a panel.
        /// </summary>
        private double _panelHeight = 0;
        /// <summary>
        /// Distance between neighbouring panel positions: panel width plus MARGIN_PANELWIDTH, e.g.
        /// 480 + 20 = 500. It stays 0 until ContentPanel_SizeChanged runs, so the side panels
        /// placed in OnNavigatedTo sit at 0 until that handler moves them to ±_unitWidth.
        /// </summary>
        private double _unitWidth = 0;

        // 単一画像表示モード(拡大表示など)
        private bool _isSingleViewMode = false;

        // HorizontalFlick
        private bool _isHorizontalFlick = false;
        /// <summary>
        /// Velocity of the last horizontal flick in normal mode, read in
        /// GestureListener_DragCompleted; a negative value (leftward) means the next picture.
        /// </summary>
        private double _horizontalVelocity = 0;

        // PinchFingerMove
        private Point _oldFinger1;
        /// <summary>
        /// Finger positions from the last accepted pinch step, relative to the center image, used
        /// by GetTranslationDelta to keep the pinched point under the fingers.
        /// </summary>
        private Point _oldFinger2;
        /// <summary>
        /// DistanceRatio at the last accepted pinch step; reset to 1.0 on PinchStarted because each
        /// pinch reports its ratio from its own start.
        /// </summary>
        private double _oldScaleFactor;

        // 合成画像拡大率
        private double _totalImageScale = 1.0;
        // 拡大表示移動位置
        private Point _imagePosition = new Point(0, 0);
        

        public PicturesPage()
        {
            this.InitializeComponent();

            // Prepares the helper that OnNavigatedTo and OnBackKeyPress consult before the page's
            // own back-key handling.
            _backKeyCancel.Initialize();

            _imagePosition = new Point(0, 0);
        }

        /// <summary>
        /// 画面遷移直後に呼ばれる処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            Language = System.Windows.Markup.XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

            // OnBackKeyPress disables the page and hides the bar on the way out, so both are
            // turned back on whenever the page is shown again.
            IsEnabled = true;
            ApplicationBar.IsVisible = true;

            _backKeyCancel.NavigatedTo(e);

            _rotateTransitionExec.NavigatedTo();

            // Cleared so completion handlers process results again after a return to this page;
            // OnNavigatingFrom sets it.
            _isDisconnecting = false;

            // 初回画面遷移時のみ処理
            if (_isFirst)
            {
                // The query string must carry index, path and startPictureIndex; int.Parse throws
                // if the numbers are missing or not numeric.
                IDictionary<string, string> queryString = NavigationContext.QueryString;
                // http QueryString は utf-8
                _index = int.Parse(queryString["index"]);
                _path = HttpWebClientBase.UnescapePath(queryString["path"]);
                // 開始画像のインデックス
                _startPictureIndex = int.Parse(queryString["startPictureIndex"]);

                // ApplicationBarアイコンボタンによる Slideshow
                var slideshowButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                // The first application bar button and first menu item are relied on to be the
                // slideshow button and the save-image item, whose texts are set here.
                slideshowButton.Text = AppResources.BUTTON_SLIDESHOW;

                // ApplicationBar{MenuItem}による 画像保存
                var saveImageMenu = ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
                saveImageMenu.Text = AppResources.MENU_SAVEIMAGE;

                _singleTapTimer = new DispatcherTimer();
                // A single tap acts only after 0.6 seconds with no double tap, because DoubleTap
                // clears _isSingleTap before this timer fires.
                _singleTapTimer.Interval = TimeSpan.FromSeconds(0.6);
                _singleTapTimer.Tick += new EventHandler(SingleTapTimer_Tick);

                _slideshowTimer = new DispatcherTimer();
                // The interval is read from settings only on the first visit, so a setting changed
                // later applies only to a new page instance.
                _slideshowTimer.Interval = TimeSpan.FromSeconds(App.Model.Settings.SlideShowInterval);
                _slideshowTimer.Tick += new EventHandler(SlideshowTimer_Tick);

                // Panels and images are added in matching order, so a slot number from
                // PicturesInfo (center, right or left index) selects both the panel and its image.
                _panelList.Add(SubPanel1);
                _panelList.Add(SubPanel2);
                _panelList.Add(SubPanel3);
                _imageList.Add(Image1);
                _imageList.Add(Image2);
                _imageList.Add(Image3);
                // Panel 0 starts in the center, panel 1 one unit to the right and panel 2 one unit
                // to the left, matching slots 0, 1 and 2 filled with the start, next and previous
                // files below.
                Canvas.SetLeft(_panelList[0], 0);
                Canvas.SetLeft(_panelList[1], _unitWidth);
                Canvas.SetLeft(_panelList[2], -_unitWidth);

                _isFirst = false;
            }

            // 前のページへ戻った
            if (!App.Model.CurrentFileInfoList[_index].HasSubCollection)
            {
                // 画像・サイドメニューのリストは、フルで作成しておく。サムネイル取得するかしないかは、都度判断する
                App.Model.CurrentFileInfoList[_index].SetSubCollection(true, true, false);
            }

            // Thumbnails are fetched on each visit if any are still missing; the request is
            // skipped when every picture already has one.
            Thumbnail_Restart();

            // Null on the first visit; on a return the saved slots are restored and the panels
            // repositioned around the saved center slot.
            if (PicturesInfo == null)
            {
                // 画像情報初期化
                PicturesInfo = new PicturesViewModel(FileInfoCollection.Count);
                PicturesInfo.CenterPictureIndex = 0;
                // Slot 0 is the center, slot 1 the file after it and slot 2 the file before it, as
                // returned by GetNextFileInfoIndex and GetBackFileInfoIndex.
                PicturesInfo.FileInfoIndex[0] = _startPictureIndex; // 表示中の画像 これは常に表示されているので、ここで取得
                PicturesInfo.FileInfoIndex[1] = PicturesInfo.GetNextFileInfoIndex(_startPictureIndex); // 次回に備えあらかじめ取得しておく
                PicturesInfo.FileInfoIndex[2] = PicturesInfo.GetBackFileInfoIndex(_startPictureIndex); // 次回に備えあらかじめ取得しておく
            }
            else
            {
                // After Restore the center slot may be any of the three, so each panel is placed
                // from the saved center, right and left indices.
                PicturesInfo.Restore();
                Canvas.SetLeft(_panelList[PicturesInfo.CenterPictureIndex], 0);
                Canvas.SetLeft(_panelList[PicturesInfo.RightPictureIndex], _unitWidth);
                Canvas.SetLeft(_panelList[PicturesInfo.LeftPictureIndex], -_unitWidth);
            }
                
            // 未取得画像の仮サムネイルがあれば set
            for (int i = 0; i < PicturesInfo.FileInfoIndex.Length; i++)
            {
                // Slots with no image yet show the file's icon as a placeholder until the picture
                // or thumbnail arrives.
                if (PicturesInfo.GetPictureImage(i) == null)
                {
                    PicturesInfo.SetPictureImage(i, FileInfoCollection[PicturesInfo.FileInfoIndex[i]].Icon);
                }
            }
            // タイトルバーの表示情報
            ApplicationTitle.Text = string.Format("{0}/{1}", PicturesInfo.FileInfoIndex[PicturesInfo.CenterPictureIndex] + 1, App.Model.CurrentFileInfoList[_index].Pictures.Count);

            // Everything bound in the layout reads from the same PicturesInfo that the fetch
            // handlers update.
            LayoutRoot.DataContext = PicturesInfo;

            // その他、入手できてない画像の処理
            Picture_Restart();

            // 画像取得の状態の変更に応じた表示
            int fileInfoIndex = PicturesInfo.FileInfoIndex[PicturesInfo.CenterPictureIndex];
            // ConnInfo is keyed by file index; if a request exists for the centered file,
            // CenterPictureProc shows its progress or error at once, without waiting for the next
            // completion.
            if (PicturesInfo.ConnInfo.ContainsKey(fileInfoIndex))
            {
                PicturesViewModel.Connection connInfo = PicturesInfo.ConnInfo[fileInfoIndex];
                CenterPictureProc(connInfo);
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Hands the current orientation to the rotation helper once the page has loaded.
            _rotateTransitionExec.Loaded(Orientation);
        }

        /// <summary>
        /// 画面遷移時に呼ばれる処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // Rotation helper is notified before anything else is torn down.
            _rotateTransitionExec.NavigatingFrom();

            // Animation実行中なら中止
            try
            {
                // Any running pan or flip animation is stopped before leaving; failures here are
                // swallowed so leaving always continues.
                Storyboard sb = _flickPictureSb;
                if (sb != null && sb.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                {
                    sb.Stop();
                    _flickPictureSb = null;
                }
                sb = _flipPictureSb;
                if (sb != null && sb.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                {
                    sb.Stop();
                    _flipPictureSb = null;
                }
            }
            catch (Exception) { }

            // Slideshowなら解除、高頻度で画像ファイルアクセスを連続して行う処理なので・・・
            if (_isSlideshow)
            {
                // Ends the slideshow, which also stops its timer and restores idle detection
                // before the connection is closed.
                StopSlideshow(false);
            }

            // Set before Disconnect so that any completion raised while disconnecting hits the
            // early return in each handler instead of posting UI work.
            _isDisconnecting = true;
            // 切断
            NasConn.Disconnect();
            // イベントハンドラを全て解除するため。
            App.Model.CurrentFileInfoList[_index].ClearSubCollection();
        }

        /// <summary>
        /// 画面から離れた直後に呼ばれる処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Pairs with the Disconnect started in OnNavigatingFrom, which runs before the page is
            // left.
            NasConn.WaitDisconnected();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // The helper gets the first say; when it returns true the key press is already
            // handled.
            if (_backKeyCancel.BackKeyPress(e))
            {
                return;
            }

            // A page disabled by an earlier back press swallows further back presses, so only one
            // back navigation starts.
            if (!IsEnabled)
            {
                // Disableフラグが立っている間は、BackKey無効化
                e.Cancel = true;
                return;
            }

            // PageのDisableフラグを戻す
            IsEnabled = false;
            // Disabling the page and hiding the bar prevents taps while the page is leaving;
            // OnNavigatedTo turns both back on.
            ApplicationBar.IsVisible = false;
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
        }

        private void ContentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes before OnNavigatedTo has set PicturesInfo are ignored, since the slot
            // indices below come from it.
            if (PicturesInfo == null)
            {
                return;
            }

            _panelWidth = ContentPanel.ActualWidth;
            // Example: a 480-pixel-wide area gives _unitWidth 500, so the side panels sit at -500
            // and 500 with a 20-pixel gap.
            _unitWidth = _panelWidth + MARGIN_PANELWIDTH;
            _panelHeight = ContentPanel.ActualHeight;

            // サイズ変更されたPanelの幅をPageの幅に合わせることにより、Animation中の再レイアウトを避ける。ActualWidth Heightは実表示サイズ、Width Height属性は設定サイズ
            foreach (UIElement elem in ContentPanel.Children)
            {
                // Each child of ContentPanel is treated as a Grid and sized to the area's current
                // size.
                Grid panel = elem as Grid;
                panel.Width = ContentPanel.ActualWidth;
                panel.Height = ContentPanel.ActualHeight;
            }

            // 左右のパネルの再配置
            Canvas.SetLeft(_panelList[PicturesInfo.RightPictureIndex], _unitWidth);
            Canvas.SetLeft(_panelList[PicturesInfo.LeftPictureIndex], -_unitWidth);
        }

        private void SlideshowButton_Click(object sender, EventArgs e)
        {
            // Any zoom is cleared and the bars hidden before the slideshow starts.
            ResetImagePosition();
            ApplicationBar.IsVisible = false;
            ApplicationTitle.Visibility = System.Windows.Visibility.Collapsed;

            // When the setting asks for it, idle detection is turned off so the screen does not
            // lock during the slideshow; errors from the service are ignored.
            if (App.Model.Settings.DisableAutoLock)
            {
                try
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                }
                catch (Exception) { }
            }

            _isSlideshow = true;
            // Each tick flips once; CenterPictureProc starts the timer again after the new
            // centered picture has loaded without error.
            _slideshowTimer.Start();
        }

        private void SlideshowTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so the next flip waits for the new picture rather than
            // firing on a fixed beat.
            _slideshowTimer.Stop();

            FlipPicture(true);
        }

        private void StopSlideshow(bool isUiVisible)
        {
            // Turns off the slideshow flag and timer and puts idle detection back to enabled if it
            // was changed, then shows the bars again.
            _isSlideshow = false;
            _slideshowTimer.Stop();
            try
            {
                if (PhoneApplicationService.Current.UserIdleDetectionMode != IdleDetectionMode.Enabled)
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                }
            }
            catch (Exception) { }

            ApplicationBar.IsVisible = true;
            ApplicationTitle.Visibility = System.Windows.Visibility.Visible;
        }

        private void SaveImageMenu_Click(object sender, EventArgs e)
        {
            // PictureData holds the raw downloaded bytes for each slot and stays null until
            // Picture_Finished stores them, so a picture still loading cannot be saved.
            byte[] pictureData = PicturesInfo.PictureData[PicturesInfo.CenterPictureIndex];

            if (pictureData == null)
            {
                MessageBox.Show(AppResources.TEXT_IMAGENOTRETRIEVED, AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                return;
            }

            // The file's Name becomes the name of the saved picture.
            FileInfoItemViewModel fiItem = FileInfoCollection[PicturesInfo.FileInfoIndex[PicturesInfo.CenterPictureIndex]];

            try
            {
                // Any failure while saving is reported with the failed-save message instead of
                // propagating.
                MediaLibrary lib = new MediaLibrary();
                lib.SavePicture(fiItem.Name, pictureData);

                MessageBox.Show(AppResources.TEXT_SAVEDIMAGE, AppResources.CAPTION_INFORMATION, MessageBoxButton.OK);
            }
            catch (Exception)
            {
                MessageBox.Show(AppResources.TEXT_FAILEDSAVEIMAGE, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// SingleTapの確認用 タイマー処理
        /// </summary>
        private void SingleTapTimer_Tick(object sender, EventArgs e)
        {
            // Stopped on each tick so one tap produces at most one toggle.
            _singleTapTimer.Stop();         // シングルタップ状態解除
            // SystemTray表示/非表示設定
            if (_isSingleTap)
            {
                // Bar and title are shown or hidden together.
                if (ApplicationBar.IsVisible)
                {
                    ApplicationBar.IsVisible = false;
                    ApplicationTitle.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    ApplicationBar.IsVisible = true;
                    ApplicationTitle.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 接続確認開始
        /// </summary>
        /// <param name="nextProcess">次の処理</param>
        /// <param name="nextProcessParam">呼び出し時パラメータ</param>
        /// <param name="doAfterErrorProcess">エラー時処理の有無</param>
        private void Confirmation_Start(NasConnectionCommand.NextProcessDelegate nextProcess, object nextProcessParam, bool doAfterErrorProcess)
        {
            // nextProcessParam is null for thumbnail requests and, for picture requests, the array
            // built in Picture_Restart: {doAfterErrorProcess, item, file index, Connection}.
            object[] args = null;

            PicturesViewModel.Connection connInfo;
            if (nextProcessParam != null)
            {
                args = ((object[])nextProcessParam);
                connInfo = (PicturesViewModel.Connection)args[3];
            }
            else
            {
                // Thumbnail requests get a throwaway Connection so the code below can store the
                // command without special cases.
                connInfo = new PicturesViewModel.Connection();
            }

            string message;
            // When the network is unavailable, picture requests retry on the dispatcher while
            // RetryCount is below TimesOfRetry; with TimesOfRetry 3, counts 0, 1 and 2 retry and
            // the fourth failure stops. Thumbnail requests just end.
            if (!NasConn.IsNetworkAvailable(out message))
            {
                if (args != null)
                {
                    if (connInfo.RetryCount < App.Model.Config.ConnectionInfo.TimesOfRetry)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            connInfo.RetryCount++;
                            Confirmation_Start(Picture_Start, args, true);
                        });
                        return;
                    }

                    // The error text is kept only when the caller asked for error handling;
                    // IsConnection is cleared either way so progress stops showing.
                    if (doAfterErrorProcess)
                    {
                        connInfo.ErrorMessage = message;
                    }
                    connInfo.IsConnection = false;
                    int fileInfoIndex = (int)args[2];
                    // Only the centered file updates the progress indicator or shows the error;
                    // side slots wait until a flip makes them central.
                    if (PicturesInfo.IsCenterPicture(fileInfoIndex))
                    {
                        CenterPictureProc(connInfo);
                    }
                }
                return;
            }

            // The completion handler is attached before execution so the result is never missed.
            var command = NasConn.Confirmation_GetCommand();
            command.NasConnectionFinished +=new NasConnectionCommand.NasConnectionEventHandler(Confirmation_Finished);
            command.NextProcess = nextProcess;
            command.NextProcessParam = nextProcessParam;
            command.DoAfterErrorProcess = doAfterErrorProcess;
            // Stored so FlipPicture can abort this command if the slot is reused before it
            // finishes.
            connInfo.ConnectionCommand = command;

            NasConn.Confirmation_Execute(command);
        }

        /// <summary>
        /// 接続確認完了
        /// </summary>
        private void Confirmation_Finished(object sender, NasConnectionEventArgs e)
        {
            // The Connection is recovered from the same parameter array that Confirmation_Start
            // received.
            var command = sender as NasConnectionCommand;

            object[] args = null;
            PicturesViewModel.Connection connInfo;
            if (command.NextProcessParam != null)
            {
                args = ((object[])command.NextProcessParam);
                connInfo = (PicturesViewModel.Connection)args[3];
            }
            else
            {
                connInfo = new PicturesViewModel.Connection();
            }

            // The confirmation is over, so there is nothing left to abort until the next command
            // is stored.
            connInfo.ConnectionCommand = null;

            // While leaving the page, results are dropped and Command_Finished is not posted.
            if (_isDisconnecting)
            {
                // 一応・・・画面遷移中はDispatcherアクション扱わない
                connInfo.IsConnection = false;
                return;
            }

            this.Dispatcher.BeginInvoke(delegate()
            {
                // Command_Finished runs on the dispatcher for every completed command, whatever
                // its outcome below.
                NasConn.Command_Finished(command);
            });

            // IsCancel is set by FlipPicture when the slot this request served is reused; such
            // results are ignored.
            if (connInfo.IsCancel)
            {
                // 画像の切替え等でキャンセルされた場合
                connInfo.IsConnection = false;
                return;
            }

            // On success the next step (Thumbnail_Start or Picture_Start) runs on the dispatcher
            // with the same parameter array.
            if (e.Succeeded)
            {
                // 接続確認成功時 次の処理がある場合実行
                if (command.NextProcess != null)
                {
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        command.NextProcess(command.NextProcessParam);
                    });
                    return;
                }
            }
            // 接続確認失敗時 リトライ
            else if (args != null
                && !command.IsSessionTimedOut
                && connInfo.RetryCount < App.Model.Config.ConnectionInfo.TimesOfRetry)
            {
                this.Dispatcher.BeginInvoke(delegate()
                {
                    connInfo.RetryCount++;
                    Confirmation_Start(Picture_Start, args, true);
                });
                return;
            }
            else if (command.DoAfterErrorProcess && !command.InnerCommand.Canceled)
            {
                // 接続エラー発生時 エラー表示 アクション指定あり時のみ
                this.Dispatcher.BeginInvoke(delegate()
                {
                    if (_isSlideshow)
                    {
                        StopSlideshow(true);
                    }
                    connInfo.ErrorMessage = e.Text;
                    connInfo.IsConnection = false;

                    int fileInfoIndex = (int)args[2];
                    if (PicturesInfo.IsCenterPicture(fileInfoIndex))
                    {
                        CenterPictureProc(connInfo);
                    }
                });
            }
            else
            {
                // Remaining failures just end the request without a message.
                connInfo.IsConnection = false;
            }
        }

        /// <summary>
        /// Thumbnail取得準備
        /// </summary>
        /// <param name="param">パラメータ</param>
        private void Thumbnail_Start(object param)
        {
            // The queue is rebuilt from scratch on every start, taking every picture whose
            // Thumbnail is still null, including ones that failed earlier.
            _getThumbItem.Clear();

            // 再送分など
            foreach (var item in App.Model.CurrentFileInfoList[_index].Pictures)
            {
                if (item.Thumbnail == null)
                {
                    _getThumbItem.Add(item);
                }
            }

            // サムネイル取得を並行実行
            Thumbnail_Execute();
            // Two calls start two independent chains; each completion takes the next queued item,
            // so the queue drains with two requests in flight from this start.
            Thumbnail_Execute();
        }

        private void Thumbnail_Restart()
        {
            // まだ、未取得のモノがないか確認
            bool isExists = false;
            // Checks for a missing thumbnail first so no connection is made when all are present.
            foreach (var item in App.Model.CurrentFileInfoList[_index].Pictures)
            {
                if (item.Thumbnail == null)
                {
                    isExists = true;
                    break;
                }
            }
            if (!isExists)
            {
                // Null parameter and no error handling: thumbnail confirmation failures are
                // neither retried nor shown.
                return;
            }

            // 接続だけは共通化
            Confirmation_Start(Thumbnail_Start, null, false);
        }

        /// <summary>
        /// Thumbnail取得実行
        /// </summary>
        private void Thumbnail_Execute()
        {
            // Ends the chain while leaving the page.
            if (_isDisconnecting)
            {
                return;
            }

            if (_getThumbItem.Count > 0)
            {
                // Items are taken from the head of the queue; an empty queue ends this chain.
                FileInfoItemViewModel fiItem = _getThumbItem[0];
                _getThumbItem.RemoveAt(0);

                var command = NasConn.Thumbnail_GetCommand();
                command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler(Thumbnail_Finished);

                NasConn.Thumbnail_Execute(command, fiItem);
            }
        }

        /// <summary>
        /// 一つのThumbnail取得完了
        /// </summary>
        private void Thumbnail_Finished(object sender, NasConnectionEventArgs e)
        {
            // While leaving the page the result is dropped and Command_Finished is not posted.
            var command = sender as NasConnectionCommand;
            if (_isDisconnecting)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(delegate()
            {
                // Command_Finished runs on the dispatcher for every completed thumbnail command.
                NasConn.Command_Finished(command);
            });

            // サムネイル受信
            if (e.Succeeded)
            {
                this.Dispatcher.BeginInvoke(delegate()
                {
                    MemoryStream ms = null;
                    try
                    {
                        FileInfoItemViewModel fiItem = e.FileInfoItem;

                        // 取得したサムネイルは、再度描画は不要
                        fiItem.Icon = null;

                        // IndexOf returns -1 when the item is not in the current picture
                        // collection, and then no slot is touched.
                        int index = FileInfoCollection.IndexOf(fiItem);
                        if (index != -1)
                        {
                            // PictureIndexesOf gives the slots currently showing this file, or
                            // null when none do; only slots still without an image are given one.
                            int[] pictureIndexes = PicturesInfo.PictureIndexesOf(index);
                            if (pictureIndexes != null)
                            {
                                foreach (int picIndex in pictureIndexes)
                                {
                                    if (PicturesInfo.GetPictureImage(picIndex) == null)
                                    {
                                        PicturesInfo.SetPictureImage(picIndex, fiItem.Icon);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception expt)
                    {
                    }
                    finally
                    {
                        if (ms != null) ms.Dispose();
                    }
                    // 次を再送
                    Thumbnail_Execute();
                });
            }
            else
            {
                // 失敗しても次を取得
                this.Dispatcher.BeginInvoke(delegate()
                {
                    // A failed thumbnail does not stop the chain; the next queued item is
                    // requested.
                    Thumbnail_Execute();
                });
            }
        }

        // 画像取得前 情報取得準備
        private void Picture_Start(object param)
        {
            // Layout set by Picture_Restart: [0] doAfterErrorProcess, [1] item, [2] file index,
            // [3] Connection.
            object[] paramArray = (object[])param;

            bool doAfterErrorProcess = (bool)paramArray[0];
            FileInfoItemViewModel fiItem = (FileInfoItemViewModel)paramArray[1];
            int fileInfoIndex = (int)paramArray[2];
            PicturesViewModel.Connection connInfo = (PicturesViewModel.Connection)paramArray[3];

            // If a flip has removed this file from all three slots, the download is not started.
            int[] pictureIndexes = PicturesInfo.PictureIndexesOf(fileInfoIndex);
            if (pictureIndexes == null)
            {
                connInfo.IsConnection = false;
                return;
            }

            // A request canceled by FlipPicture during confirmation stops here.
            if (connInfo.IsCancel)
            {
                // 画像の切替え等でキャンセルされた場合
                connInfo.IsConnection = false;
                return;
            }

            var command = NasConn.Picture_GetCommand();
            command.NasConnectionFinished += new NasConnectionCommand.NasConnectionEventHandler(Picture_Finished);
            // Stored so FlipPicture can abort the download if the slot is reused.
            connInfo.ConnectionCommand = command;

            // The whole array travels with the command so Picture_Finished can recover the file
            // index and Connection, and retry through Confirmation_Start.
            command.NextProcessParam = paramArray;
            command.DoAfterErrorProcess = doAfterErrorProcess;

            // The picture is downloaded into a fresh MemoryStream, read in Picture_Finished and
            // disposed there.
            NasConn.Picture_Execute(command, fiItem, new MemoryStream());
        }
        /// <summary>
        /// 画像取得
        /// </summary>
        private void Picture_Restart()
        {
            // The two lists run in parallel, and each file index appears at most once so one
            // download serves every slot showing that file.
            List<int> newConnectionIndex = new List<int>();
            List<FileInfoItemViewModel> newConnectionItem = new List<FileInfoItemViewModel>();

            for (int i = 0; i < PicturesInfo.FileInfoIndex.Length; i++)
            {
                // Only slots without bytes are considered; slots already holding data are left
                // alone.
                if (PicturesInfo.PictureData[i] == null)
                {
                    int fileInfoIndex = PicturesInfo.FileInfoIndex[i];

                    // When the same file occupies another slot that already has data, the bytes
                    // and image are copied across instead of downloading again.
                    int[] pictureIndexes = PicturesInfo.PictureIndexesOf(fileInfoIndex);
                    if (pictureIndexes != null)
                    {
                        foreach (int pictureIndex in pictureIndexes)
                        {
                            if (PicturesInfo.PictureData[pictureIndex] != null)
                            {
                                PicturesInfo.PictureData[i] = PicturesInfo.PictureData[pictureIndex];
                                PicturesInfo.SetPictureImage(i, PicturesInfo.GetPictureImage(pictureIndex));
                            }
                        }
                    }

                    // A new request starts only if ConnInfo has no record for the file, so one
                    // left over from an earlier pass, finished or not, is not repeated.
                    if (!PicturesInfo.ConnInfo.ContainsKey(fileInfoIndex) && newConnectionIndex.IndexOf(fileInfoIndex) == -1)
                    {
                        newConnectionIndex.Add(fileInfoIndex);
                        newConnectionItem.Add(FileInfoCollection[fileInfoIndex]);
                    }
                }
            }

            for (int i = 0; i < newConnectionIndex.Count; i++)
            {
                // 通信状態保持用用意
                PicturesViewModel.Connection connInfo = new PicturesViewModel.Connection();
                // Marked as connecting before the request starts so CenterPictureProc shows the
                // progress indicator right away.
                connInfo.IsConnection = true;
                // The key cannot already exist, as checked above, so Add does not throw.
                PicturesInfo.ConnInfo.Add(newConnectionIndex[i], connInfo);

                // 画像取得接続
                object[] paramArray = new object[] { true, newConnectionItem[i], newConnectionIndex[i], connInfo };
                // true asks for error handling, so failures after retries are shown to the user.
                Confirmation_Start(Picture_Start, paramArray, true);
            }
        }

        // 一つの画像の取得完了
        private void Picture_Finished(object sender, NasConnectionEventArgs e)
        {
            // The file index and Connection come from the array attached in Picture_Start.
            var command = sender as NasConnectionCommand;

            object[] paramArray = (object[])command.NextProcessParam;
            int fileInfoIndex = (int)paramArray[2];
            PicturesViewModel.Connection connInfo = (PicturesViewModel.Connection)paramArray[3];

            // While leaving the page the result is dropped and Command_Finished is not posted.
            if (_isDisconnecting)
            {
                // 一応・・・画面遷移中はDispatcherアクション扱わない
                connInfo.IsConnection = false;
                return;
            }

            this.Dispatcher.BeginInvoke(delegate()
            {
                NasConn.Command_Finished(command);
            });

            // Results for a slot that FlipPicture has reused are ignored.
            if (connInfo.IsCancel)
            {
                // 画像の切替え等でキャンセルされた場合
                connInfo.IsConnection = false;
                return;
            }

            connInfo.ConnectionCommand = command;

            // Slots are looked up at completion time, so a flip during the download is reflected
            // and a file no longer shown is not stored.
            int[] pictureIndexes = PicturesInfo.PictureIndexesOf(fileInfoIndex);

            if (e.Succeeded)
            {
                // Decoding and storing happen on the dispatcher; any error there is swallowed and
                // the slot keeps its placeholder.
                this.Dispatcher.BeginInvoke(delegate()
                {
                    FileInfoItemViewModel fileInfoItem = e.FileInfoItem;

                    Stream downloadStream = command.InnerCommand.DownloadStream;
                    try
                    {
                        if (pictureIndexes != null)
                        {
                            MemoryStream ms = downloadStream as MemoryStream;

                            // The raw bytes are kept for SaveImageMenu_Click, and one BitmapImage
                            // is decoded from the same stream.
                            byte[] pictureData = ms.ToArray();
                            BitmapImage bitmap = new BitmapImage();
                            bitmap.SetSource(ms);
                            // Every slot showing this file gets the same bytes and the same
                            // bitmap.
                            foreach (int pictureIndex in pictureIndexes)
                            {
                                PicturesInfo.PictureData[pictureIndex] = pictureData;
                                PicturesInfo.SetPictureImage(pictureIndex, bitmap);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // 画像表示エラー
                    }
                    finally
                    {
                        // The download stream is disposed whether or not decoding succeeded.
                        if (downloadStream != null)
                        {
                            downloadStream.Dispose();
                        }
                    }

                    // Cleared before CenterPictureProc so the progress indicator is hidden for the
                    // centered file.
                    connInfo.IsConnection = false;
                    if (PicturesInfo.IsCenterPicture(fileInfoIndex))
                    {
                        CenterPictureProc(connInfo);
                    }
                });
            }
            else
            {
                // The failed download's stream is disposed before any retry, since each retry
                // creates a new one.
                if (command.InnerCommand.DownloadStream != null)
                {
                    command.InnerCommand.DownloadStream.Dispose();
                }

                // Retries go back through Confirmation_Start so the connection is checked again; a
                // timed-out session is never retried.
                if (!command.IsSessionTimedOut && connInfo.RetryCount < App.Model.Config.ConnectionInfo.TimesOfRetry)
                {
                    // エラー発生時 リトライ
                    // セッションタイムアウトの時は、リトライしない
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        connInfo.RetryCount++;
                        Confirmation_Start(Picture_Start, paramArray, true);
                    });
                    return;
                }
                else if (command.DoAfterErrorProcess && !command.InnerCommand.Canceled)
                {
                    // エラー発生時 エラー表示
                    this.Dispatcher.BeginInvoke(delegate()
                    {
                        if (_isSlideshow)
                        {
                            StopSlideshow(true);
                        }
                        connInfo.ErrorMessage = e.Text;
                        connInfo.IsConnection = false;

                        if (PicturesInfo.IsCenterPicture(fileInfoIndex))
                        {
                            CenterPictureProc(connInfo);
                        }
                    });
                }
                else
                {
                    // Remaining failures just end the request without a message.
                    connInfo.IsConnection = false;
                }
            }
        }

        /// <summary>
        /// Gesture開始
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_GestureBegin(object sender, GestureEventArgs e)
        {
            // A new touch during a pan animation freezes the image where it is.
            Storyboard sb = _flickPictureSb;
            if (sb != null && sb.GetCurrentState() == ClockState.Active)
            {
                // フリックアニメーション中
                try
                {
                    // Paused first so the animated transform values can be read; stopping the
                    // storyboard resets animated properties, so the position is captured before
                    // Stop.
                    sb.Pause();

                    Image img = GetCenterImage();
                    // 移動位置を確定させる。
                    CompositeTransform trans = img.RenderTransform as CompositeTransform;
                    _imagePosition.X = trans.TranslateX;
                    _imagePosition.Y = trans.TranslateY;

                    sb.Stop();
                    _flickPictureSb = null;

                    // Writes the captured position back as a local value, clamped to the allowed
                    // range.
                    UpdateImagePosition(new Point(0, 0), 0);
                }
                catch (Exception)
                {
                }
                _isFlickStop = true;
            }
            else
            {
                _isFlickStop = false;
            }

            // Any touch during a slideshow ends it, and the gesture returns before _gestureBegin
            // is set, so nothing else acts on it.
            if (_isSlideshow)
            {
                StopSlideshow(true);
                return;
            }

            // While FlipPicture runs, _gestureBegin is not set, so every handler ignores this
            // gesture.
            if (!_gestureCancel)
            {
                _gestureBegin = true;
            }
        }

        private void GestureListener_GestureCompleted(object sender, GestureEventArgs e)
        {
            // Closes the gate opened in GestureBegin so stray events between gestures are ignored.
            _gestureBegin = false;
        }

        /// <summary>
        /// タップ完了
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_Tap(object sender, GestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // Gesture Beginの取得前にGesture Tapを取得するケースがあったのでチェック追加
            if (!_gestureBegin)
            {
                return;
            }

            // Taps that stopped a pan animation do not toggle the bars.
            if (!_isFlickStop)
            {
                // ダブルタップ対策
                _isSingleTap = true;     // シングルタップ状態にする
                // Stop then Start restarts the interval, so the toggle happens 0.6 seconds after
                // the last tap.
                _singleTapTimer.Stop();
                _singleTapTimer.Start();
            }
        }

        /// <summary>
        /// ダブルタップ完了
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_DoubleTap(object sender, GestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginの前にDoubleTapイベントが来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            // Toggles between unzoomed and a fixed 2x zoom.
            _isSingleTap = false; // ダブルタップ対策 シングルタップ状態解除
            // Any zoom other than 1.0, from a pinch or an earlier double tap, returns to 1x at the
            // origin and leaves single-view mode.
            if (_totalImageScale != 1.0)
            {
                ResetImagePosition();
                _isSingleViewMode = false;
            }
            else
            {
                // The tapped point, relative to the image, is negated into the translation; e.g. a
                // tap at (100, 50) gives (-100, -50) before clamping in UpdateImagePosition.
                Image img = GetCenterImage();

                // 拡大率を決定
                _totalImageScale = 2.0f;

                // 画像の表示位置を中央
                Point imagePos = e.GetPosition(img);
                imagePos.X *= -1.0;
                imagePos.Y *= -1.0;
                _imagePosition = imagePos;

                ApplyScale();
                UpdateImagePosition(new Point(0, 0), 0);

                _isSingleViewMode = true;
            }
        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            // In normal mode only the horizontal flick is recorded; the flip itself happens in
            // DragCompleted.
            if (!_isSingleViewMode)
            {
                if (e.Direction == System.Windows.Controls.Orientation.Horizontal)
                {
                    // Vertical flicks leave the flag false, so the drag position decides instead.
                    _isHorizontalFlick = true;
                    _horizontalVelocity = e.HorizontalVelocity;
                }
            }
            else
            {
                // 単一画像表示モード、フリックに反応し、xy移動　速度で終了位置や移動時間を決定する
                try
                {
                    // In single-view mode the image glides; any exception from building the
                    // animation is swallowed.
                    SingleViewFlick(e);
                }
                catch (Exception)
                {
                }
            }
        }

        private void SingleViewFlick(FlickGestureEventArgs e)
        {
            // Target position for each axis is the edge of the allowed range in the flick
            // direction; duration grows with distance and shrinks with speed.
            Image image = GetCenterImage();


            double width = image.ActualWidth * _totalImageScale;
            double height = image.ActualHeight * _totalImageScale;

            // Centre of the allowed range, e.g. image 400 wide at 2x gives width 800 and xOffset
            // -200.
            double xOffset = -((width - image.ActualWidth) / 2);
            double yOffset = -((height - image.ActualHeight) / 2);

            double outX = 0;
            double outY = 0;
            // How far the scaled image may move beyond center on each side; with a 480-wide panel
            // and width 800, outX = 160. A dimension no larger than the panel gets 0.
            if (width > GetCenterPanel().Width)
            {
                outX = (width - GetCenterPanel().Width) / 2;
            }
            if (height > GetCenterPanel().Height)
            {
                outY = (height - GetCenterPanel().Height) / 2;
            }

            double durationX = 0, durationY = 0;
            double targetX = 0, targetY = 0;

            // A leftward flick (negative velocity) goes to xOffset - outX: with the numbers above
            // -360; a rightward flick goes to -40.
            if (e.HorizontalVelocity < 0)
            {
                targetX = xOffset - outX;
            }
            else
            {
                targetX = xOffset + outX;
            }
            // Example: from X = -200 to -360 is 160 pixels; at velocity -800 that gives 160 / 800
            // × 5 = 1.0 second.
            durationX = Math.Abs(targetX - _imagePosition.X) / Math.Abs(e.HorizontalVelocity) * 5.0;

            if (e.VerticalVelocity < 0)
            {
                targetY = yOffset - outY;
            }
            else
            {
                targetY = yOffset + outY;
            }
            durationY = Math.Abs(targetY - _imagePosition.Y) / Math.Abs(e.VerticalVelocity) * 5.0;

            durationX = Math.Abs(durationX);
            // Each axis takes at least 0.1 second.
            if (durationX < 0.1)
            {
                durationX = 0.1;
            }
            durationY = Math.Abs(durationY);
            if (durationY < 0.1)
            {
                durationY = 0.1;
            }
            // The storyboard runs for the longer axis duration, capped at MAXTIME_FLICK.
            double duration = durationX;
            if (durationX < durationY)
            {
                duration = durationY;
            }
            if (duration > MAXTIME_FLICK)
            {
                duration = MAXTIME_FLICK;
            }

            // Storyboardはフリック速度に合わせて都度生成する
            Storyboard sb = new Storyboard();
            sb.Duration = new Duration(TimeSpan.FromSeconds(duration));

            // An axis with zero velocity gets no animation.
            if (e.HorizontalVelocity != 0)
            {
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = new Duration(TimeSpan.FromSeconds(durationX));
                // Axis durations are not capped, only the storyboard's is, so an axis longer than
                // MAXTIME_FLICK is cut when the storyboard ends; those axes use PowerEase, while
                // shorter ones use BackEase with a slight overshoot.
                if (durationX < MAXTIME_FLICK)
                {
                    BackEase backEase = new BackEase();
                    backEase.EasingMode = EasingMode.EaseOut;
                    backEase.Amplitude = 0.3;
                    da.EasingFunction = backEase;
                }
                else
                {
                    PowerEase pEase = new PowerEase();
                    pEase.EasingMode = EasingMode.EaseOut;
                    pEase.Power = 3;
                    da.EasingFunction = pEase;
                }
                
                sb.Children.Add(da);
                Storyboard.SetTarget(da, image.RenderTransform as CompositeTransform);
                Storyboard.SetTargetProperty(da, new PropertyPath("(TranslateX)"));
                da.To = targetX;
            }
            if (e.VerticalVelocity != 0)
            {
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = new Duration(TimeSpan.FromSeconds(durationY));
                if (durationY < MAXTIME_FLICK)
                {
                    BackEase backEase = new BackEase();
                    backEase.EasingMode = EasingMode.EaseOut;
                    backEase.Amplitude = 0.3;
                    da.EasingFunction = backEase;
                }
                else
                {
                    PowerEase pEase = new PowerEase();
                    pEase.EasingMode = EasingMode.EaseOut;
                    pEase.Power = 3;
                    da.EasingFunction = pEase;
                }

                sb.Children.Add(da);
                Storyboard.SetTarget(da, image.RenderTransform as CompositeTransform);
                Storyboard.SetTargetProperty(da, new PropertyPath("(TranslateY)"));
                da.To = targetY;
            }

            // Both velocities zero leaves nothing to animate.
            if (sb.Children.Count == 0)
            {
                return;
            }

            // After the glide the animated transform is copied into _imagePosition and re-clamped.
            sb.Completed += delegate(object s, EventArgs args)
            {
                try
                {
                    CompositeTransform trans = image.RenderTransform as CompositeTransform;
                    _imagePosition.X = trans.TranslateX;
                    _imagePosition.Y = trans.TranslateY;
                    UpdateImagePosition(new Point(0, 0), 0);
                    _flickPictureSb = null;
                }
                catch (Exception)
                {
                }
            };

            // Stored so a new touch or leaving the page can stop it.
            _flickPictureSb = sb;
            sb.Begin();
        }

        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }
            // フリックOK時に、Dragが先に発生する場合にそなえ
            _isHorizontalFlick = false;
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            // In normal mode horizontal drags move all three panels by the same amount, so their
            // spacing is kept; vertical drags are ignored.
            if (!_isSingleViewMode)
            {
                if (e.Direction == System.Windows.Controls.Orientation.Horizontal)
                {
                    // Left,Right CanvasPanel の Left設定すなわち座標
                    // 座標管理をアプリケーション内で担うので、Bindingは使わない
                    Canvas.SetLeft(_panelList[0], Canvas.GetLeft(_panelList[0]) + e.HorizontalChange);
                    Canvas.SetLeft(_panelList[1], Canvas.GetLeft(_panelList[1]) + e.HorizontalChange);
                    Canvas.SetLeft(_panelList[2], Canvas.GetLeft(_panelList[2]) + e.HorizontalChange);
                }
            }
            else
            {
                // 拡大中の画像移動
                Point deltaPos = new Point(e.HorizontalChange, e.VerticalChange);
                // While zoomed the image may be dragged up to OUTSIZE_DRAGDELTA past its bounds;
                // DragCompleted clamps it back with no overshoot.
                UpdateImagePosition(deltaPos, OUTSIZE_DRAGDELTA);
            }
        }

        /// <summary>
        /// ドラッグ完了
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            if (!_isSingleViewMode)
            {
                // Flickの代わりにドラッグイベント
                if (_isHorizontalFlick)
                {
                    // A recorded flick decides: leftward velocity means the next picture.
                    FlipPicture(_horizontalVelocity < 0 ? true : false);
                }
                else if (e.Direction == System.Windows.Controls.Orientation.Horizontal)
                {
                    // Short drags return and long ones advance. Width 480: left -300 is past half
                    // and negative, so next; left +300 gives previous. Left -100 gives false and
                    // left +100 gives true, which FlipPicture treats as returning to center.
                    bool isNext = false;
                    double left = Canvas.GetLeft(GetCenterPanel());
                    if (Math.Abs(left) > (_panelWidth / 2))
                    {
                        if (left < 0)
                        {
                            isNext = true;
                        }
                    }
                    else if (left >= 0)
                    {
                        isNext = true;
                    }
                    FlipPicture(isNext);
                }
            }
            else
            {
                // 拡大中の画像移動範囲制御
                UpdateImagePosition(new Point(0, 0), 0);
            }
        }

        /// <summary>
        /// Pinch開始
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            // Finger positions are taken relative to the center image, the same frame PinchDelta
            // uses.
            Image image = GetCenterImage();
            // 指の位置を取得
            _oldFinger1 = e.GetPosition(image, 0);
            _oldFinger2 = e.GetPosition(image, 1);

            // 初期値設定
            _oldScaleFactor = 1.0;
            // Pinching enters single-view mode at once, so drags pan the image instead of moving
            // panels.
            _isSingleViewMode = true;
        }

        /// <summary>
        /// ピンチ
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            Image image = GetCenterImage();
            // scaleの比率を算出
            double scaleFactor = e.DistanceRatio / _oldScaleFactor;
            // Steps that would take the total zoom outside 1 to MAX_IMAGEZOOM are dropped without
            // updating _oldScaleFactor, so the next step is measured from the last accepted ratio.
            if (IsScaleValid(scaleFactor) == false)
            {
                return;
            }

            // 現在の位置を取得
            Point currentFinger1 = e.GetPosition(image, 0);
            Point currentFinger2 = e.GetPosition(image, 1);

            // Get the translate values.
            Point translate = GetTranslationDelta(
                currentFinger1,
                currentFinger2,
                _oldFinger1,
                _oldFinger2,
                _imagePosition,
                scaleFactor);

            // 状態の更新
            _oldFinger1 = currentFinger1;
            _oldFinger2 = currentFinger2;
            _oldScaleFactor = e.DistanceRatio;

            // Scale first, then the translation computed for this step, clamped to the new scaled
            // bounds.
            UpdateImageScale(scaleFactor);
            UpdateImagePosition(translate, 0);
        }

        /// <summary>
        /// ピンチ完了
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event args</param>
        private void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            if (_gestureCancel)
            {
                return;
            }
            // GestureBeginを受け取っていない時に来る場合がある
            if (!_gestureBegin)
            {
                return;
            }

            // Zoom at or below 1.01 counts as unzoomed: the image snaps to 1x at the origin and
            // panel dragging resumes.
            if (_totalImageScale <= 1.01)
            {
                ResetImagePosition();
                _isSingleViewMode = false;
            }
        }

        /// <summary>
        /// Each finger should keep the same image point under it: the offset from finger to
        /// position is scaled and re-applied at the new finger position, and the two results are
        /// averaged. Example at scale 1: fingers moving from (100,100) and (200,100) to (110,100)
        /// and (210,100) with position (0,0) give (10,0).
        /// </summary>
        private Point GetTranslationDelta(Point currentFinger1, Point currentFinger2, Point oldFinger1, Point oldFinger2, Point currentPosition, double scaleFactor)
        {
            Point newPos1 = new Point(currentFinger1.X + (currentPosition.X - oldFinger1.X) * scaleFactor, currentFinger1.Y + (currentPosition.Y - oldFinger1.Y) * scaleFactor);
            Point newPos2 = new Point(currentFinger2.X + (currentPosition.X - oldFinger2.X) * scaleFactor, currentFinger2.Y + (currentPosition.Y - oldFinger2.Y) * scaleFactor);
            Point newPos = new Point((newPos1.X + newPos2.X) / 2, (newPos1.Y + newPos2.Y) / 2);
            return new Point(newPos.X - currentPosition.X, newPos.Y - currentPosition.Y);
        }

        /// <summary>
        /// The total is a product of steps: 1.5 then 1.25 gives 1.875.
        /// </summary>
        private void UpdateImageScale(double scaleFactor)
        {
            // 総拡大率を加算
            _totalImageScale *= scaleFactor;

            // 総拡大率を適用
            ApplyScale();
        }

        private void ApplyScale()
        {
            // Each image needs a CompositeTransform as its RenderTransform; scale and translation
            // are written to it directly.
            Image image = GetCenterImage();
            var trans = image.RenderTransform as CompositeTransform;
            trans.ScaleX = _totalImageScale;
            trans.ScaleY = _totalImageScale;
        }

        /// <summary>
        /// Clamps the position to a range centred on the offset that keeps the scaled image
        /// centred. Image 400×300 at 2x in a 480×800 panel: xOffset -200, outX 160, so X stays in
        /// -360..-40; height 600 fits, so Y is pinned at -150. outSize widens each range by that
        /// many pixels.
        /// </summary>
        private void UpdateImagePosition(Point delta, double outSize)
        {
            Image image = GetCenterImage();
            Grid panel = GetCenterPanel();
            Point newPos = new Point(_imagePosition.X + delta.X, _imagePosition.Y + delta.Y);

            double width = image.ActualWidth * _totalImageScale;
            double height = image.ActualHeight * _totalImageScale;

            double xOffset = -((width - image.ActualWidth) / 2);
            double yOffset = -((height - image.ActualHeight) / 2);

            double outX;
            if (width <= panel.Width)
            {
                outX = outSize;
            }
            else
            {
                outX = ((width - panel.Width) / 2) + outSize;
            }
            double outY;
            if (height <= panel.Height)
            {
                outY = outSize;
            }
            else
            {
                outY = ((height - panel.Height) / 2) + outSize;
            }
            
            if (newPos.X > xOffset + outX)
            {
                newPos.X = xOffset + outX;
            }
            else if (newPos.X < xOffset - outX)
            {
                newPos.X = xOffset - outX;
            }
            if (newPos.Y > yOffset + outY)
            {
                newPos.Y = yOffset + outY;
            }
            else if (newPos.Y < yOffset - outY)
            {
                newPos.Y = yOffset - outY;
            }

            // The clamped result becomes the stored position and is applied to the transform.
            _imagePosition = newPos;
            ApplyPosition();
        }

        private void ApplyPosition()
        {
            Image image = GetCenterImage();
            var trans = image.RenderTransform as CompositeTransform;
            trans.TranslateX = _imagePosition.X;
            trans.TranslateY = _imagePosition.Y;
        }

        private void ResetImagePosition()
        {
            // Back to 1x at the origin; used when a slideshow starts, on double tap out and when a
            // pinch ends near 1x.
            _totalImageScale = 1.0f;
            _imagePosition = new Point(0, 0);
            ApplyScale();
            ApplyPosition();
        }

        private bool IsScaleValid(double scaleDelta)
        {
            // Example: total 2.8 with a step of 1.1 would give 3.08, above MAX_IMAGEZOOM, so the
            // step is rejected.
            if (_totalImageScale * scaleDelta < 1.0 || _totalImageScale * scaleDelta > MAX_IMAGEZOOM)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 画面サイズ入れ替え無効化処理
        /// ※画面が入れ替わり動的領域が切り替えるとフリック処理中断の暴発があったため
        /// </summary>
        private void LockOrientation()
        {
            // Pins the page to its current orientation family during a flip; UnlockOrientation
            // restores both when the animation completes.
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
            {
                SupportedOrientations = SupportedPageOrientation.Portrait;
            }
            else
            {
                SupportedOrientations = SupportedPageOrientation.Landscape;
            }
        }

        private void UnlockOrientation()
        {
            SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
        }

        /// <summary>
        /// 表示が右方向へ表示をフリップさせる
        /// </summary>
        /// <param name="isNextFlip">true-右へフリップ false-左へフリップ</param>
        private void FlipPicture(bool isNextFlip)
        {
            // Only one flip runs at a time; _gestureCancel stays set until the animation's
            // Completed handler clears it.
            if (_gestureCancel)
            {
                return;
            }

            _gestureCancel = true;

            LockOrientation();

            bool isAnimationRight = false;
            bool isPictureChange = false;
            // The center panel's position after a drag decides the outcome. Left < 0: next changes
            // the picture, previous returns. Left > 0: previous changes, next returns. Left = 0
            // (flick or slideshow): always changes.
            double left = Canvas.GetLeft(GetCenterPanel());

            if (left < 0)
            {
                // マイナス位置表示中 
                isAnimationRight = true;
                if (isNextFlip)
                {
                    // 右へフリップ 表示変更あり
                    isPictureChange = true;
                }
            }
            else if (left > 0)
            {
                // プラス位置表示中 
                if (!isNextFlip)
                {
                    // 左へフリップ 表示変更あり
                    isPictureChange = true;
                }
            }
            else
            {
                isPictureChange = true;
                if (isNextFlip)
                {
                    isAnimationRight = true;
                }
            }

            // The animated neighbour is the right panel when isAnimationRight is true, else the
            // left one; MakeFlipStoryboard also places the third panel immediately.
            _flipPictureSb = MakeFlipStoryboard(isNextFlip, isAnimationRight);
            _flipPictureSb.Completed += delegate(object sender, EventArgs args)
            {
                if (isPictureChange)
                {
                    int willChangeIndex;
                    int newFileInfoIndex;
                    int newCenterPictureIndex;

                    // The slot leaving view is reused. Example: center slot 0 has file 5, right
                    // slot 1 file 6, left slot 2 file 4; next makes slot 1 central and reloads
                    // slot 2, already moved to the right side, with the file after 6.
                    if (isNextFlip)
                    {
                        willChangeIndex = PicturesInfo.LeftPictureIndex;
                        newFileInfoIndex = PicturesInfo.GetNextFileInfoIndex(PicturesInfo.FileInfoIndex[PicturesInfo.RightPictureIndex]);
                        newCenterPictureIndex = PicturesInfo.RightPictureIndex;
                    }
                    else
                    {
                        willChangeIndex = PicturesInfo.RightPictureIndex;
                        newFileInfoIndex = PicturesInfo.GetBackFileInfoIndex(PicturesInfo.FileInfoIndex[PicturesInfo.LeftPictureIndex]);
                        newCenterPictureIndex = PicturesInfo.LeftPictureIndex;
                    }

                    // Any request still running for the file this slot held is marked canceled, so
                    // its late completion is ignored, and its command is aborted.
                    int oldIndex = PicturesInfo.FileInfoIndex[willChangeIndex];
                    PicturesViewModel.Connection connInfo = null;
                    NasConnectionCommand connCommand = null;
                    if (PicturesInfo.ConnInfo.ContainsKey(oldIndex))
                    {
                        connInfo = PicturesInfo.ConnInfo[oldIndex];
                        connCommand = connInfo.ConnectionCommand;
                    }

                    // 次に表示する画像は、リセット
                    PicturesInfo.Clear(willChangeIndex);
                    // リセット時、前の内容が残っている場合は、中止する
                    if (connInfo != null)
                    {
                        connInfo.IsCancel = true;       // CompleteのDispatcherをはじくため
                        if (connCommand != null)
                        {
                            NasConn.Abort(connCommand, true);
                        }
                    }

                    // The reused slot gets its new file and that file's icon as a placeholder
                    // until its picture arrives.
                    PicturesInfo.FileInfoIndex[willChangeIndex] = newFileInfoIndex;
                    PicturesInfo.SetPictureImage(willChangeIndex, FileInfoCollection[newFileInfoIndex].Icon);
                    // 新しく表示する画像のインデックスへ
                    PicturesInfo.CenterPictureIndex = newCenterPictureIndex;

                    // タイトルバーの表示情報
                    ApplicationTitle.Text = string.Format("{0}/{1}", PicturesInfo.FileInfoIndex[PicturesInfo.CenterPictureIndex] + 1, App.Model.CurrentFileInfoList[_index].Pictures.Count);

                    // Picture_Finishedなどの呼び出しを待たず、ここでも表示変更必要な確認する
                    int newCenterFileInfoIndex = PicturesInfo.FileInfoIndex[newCenterPictureIndex];
                    // The new center may already be loaded, loading or failed; its status is shown
                    // now instead of waiting for a completion.
                    if (PicturesInfo.ConnInfo.ContainsKey(newCenterFileInfoIndex))
                    {
                        PicturesViewModel.Connection newConnInfo = PicturesInfo.ConnInfo[newCenterFileInfoIndex];
                        CenterPictureProc(newConnInfo);
                    }

                    // 画像取得　新表示に必要なもの
                    Picture_Restart();
                }

                // Runs for every flip, including ones that only return the panels to center.
                UnlockOrientation();

                _flipPictureSb = null;
                _gestureCancel = false;
            };
            _flipPictureSb.Begin();
        }

        /// <summary>
        /// 画像ロード時 取得・エラー表示
        /// </summary>
        /// <param name="connInfo">画像の取得情報</param>
        private void CenterPictureProc(PicturesViewModel.Connection connInfo)
        {
            // Progress shows while the request is connecting and hides once it ends.
            if (connInfo.IsConnection)
            {
                WaitProgress.Visibility = Visibility.Visible;
            }
            else
            {
                WaitProgress.Visibility = Visibility.Collapsed;

                if (!string.IsNullOrEmpty(connInfo.ErrorMessage))
                {
                    // The message box appears only when no earlier call has run for this
                    // Connection, because the flag is set at the end of every call.
                    if (connInfo.DoneCenterPictureProc)
                    {
                        // エラー表示は一度のみ
                        return;
                    }
                    MessageBox.Show(connInfo.ErrorMessage, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                }
                else if (_isSlideshow)
                {
                    // In slideshow, a successful load of the centered picture schedules the next
                    // flip.
                    _slideshowTimer.Start();
                }
            }
            connInfo.DoneCenterPictureProc = true;
        }

        /// <summary>
        /// パネル移動ストーリーボードを作成
        /// </summary>
        /// <param name="isNextFlip">true:右へフリップ false:左へフリップ</param>
        /// <param name="isAnimationRight">true-右 false-左</param>
        /// <returns>ストーリーボードオブジェクト</returns>
        private Storyboard MakeFlipStoryboard(bool isNextFlip, bool isAnimationRight)
        {
            // Index 0 is always the center panel and index 1 the neighbour animated with it;
            // moveLeft holds their target positions.
            int[] animeIndex = new int[2];
            double[] moveLeft = new double[2];

            animeIndex[0] = PicturesInfo.CenterPictureIndex;
            int changeIndex;
            double changeLeft;
            // Next from center: center to -unit, right to 0, left jumps to +unit ready to be
            // reused. Return from the left side: center to 0 and right back to +unit.
            if (isAnimationRight)
            {
                animeIndex[1] = PicturesInfo.RightPictureIndex;
                changeIndex = PicturesInfo.LeftPictureIndex;
                if (isNextFlip)
                {
                    moveLeft[0] = -_unitWidth;
                    moveLeft[1] = 0;
                    changeLeft = _unitWidth;
                }
                else
                {
                    moveLeft[0] = 0;
                    moveLeft[1] = _unitWidth;
                    changeLeft = -_unitWidth;
                }
            }
            else
            {
                // Previous from center: center to +unit, left to 0, right jumps to -unit. Return
                // from the right side: center to 0 and left back to -unit.
                animeIndex[1] = PicturesInfo.LeftPictureIndex;
                changeIndex = PicturesInfo.RightPictureIndex;
                if (isNextFlip)
                {
                    moveLeft[0] = 0;
                    moveLeft[1] = -_unitWidth;
                    changeLeft = _unitWidth;
                }
                else
                {
                    moveLeft[0] = _unitWidth;
                    moveLeft[1] = 0;
                    changeLeft = -_unitWidth;
                }
            }

            Storyboard sb = new Storyboard();
            // Both panels move over the same 0.6 seconds with the same ease, so their spacing
            // stays constant.
            Duration duration = new Duration(TimeSpan.FromSeconds(0.6));
            sb.Duration = duration;

            DoubleAnimation da1 = new DoubleAnimation();
            da1.Duration = duration;
            PowerEase pEase = new PowerEase();
            pEase.EasingMode = EasingMode.EaseInOut;
            pEase.Power = 2.0;
            da1.EasingFunction = pEase;

            DoubleAnimation da2 = new DoubleAnimation();
            da2.Duration = duration;
            PowerEase pEase2 = new PowerEase();
            pEase2.EasingMode = EasingMode.EaseInOut;
            pEase2.Power = 2.0;
            da2.EasingFunction = pEase2;

            sb.Children.Add(da1);
            sb.Children.Add(da2);

            Storyboard.SetTarget(da1, _panelList[animeIndex[0]]);
            Storyboard.SetTargetProperty(da1, new PropertyPath("(Canvas.Left)"));
            Storyboard.SetTarget(da2, _panelList[animeIndex[1]]);
            Storyboard.SetTargetProperty(da2, new PropertyPath("(Canvas.Left)"));

            da1.To = moveLeft[0];
            da2.To = moveLeft[1];

            // The third panel moves instantly, before the animation begins, to the side it will
            // occupy afterwards.
            Canvas.SetLeft(_panelList[changeIndex], changeLeft);

            return sb;
        }

        /// <summary>
        /// Center image and panel follow PicturesInfo.CenterPictureIndex, so they change after each
        /// completed flip.
        /// </summary>
        private Image GetCenterImage() { return _imageList[PicturesInfo.CenterPictureIndex]; }
        private Grid GetCenterPanel() { return _panelList[PicturesInfo.CenterPictureIndex]; }
    }
}
