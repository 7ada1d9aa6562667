/*
 * Shows one folder of a remote file share as a pivot with all items (as a list or as tiles),
 * pictures and videos, and runs every file operation on it through the shared connection in
 * App.Model. Each folder depth has its own cached listing in App.Model.CurrentFileInfoList,
 * addressed by the "index" query parameter. The page reuses that listing when it is returned to,
 * or adds a placeholder and loads the listing when none exists. Results from the login,
 * name-input, expiry and folder-choice pages arrive as PhoneApplicationService state keys, which
 * OnNavigatedTo reads and removes before acting on them. Network work follows one pattern:
 * Confirmation_Start checks connectivity and runs a confirmation command, an X_Start method sends
 * the request, and its X_Finished handler passes UI work to the Dispatcher and may chain the next
 * step. While _isDisconnecting is set, every completion handler drops its result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO;
using System.Text;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using WebAxsW.Resources;
using WebAxsW.Models;
using WebAxsW.ViewModels;
using WebAxsW.Net;
using WebAxsW.Controls;
using Microsoft.Phone.Tasks;

namespace WebAxsW
{
    public partial class FilesPage : PhoneApplicationPage
    {
        /// <summary>
        /// True until OnFirstNavigatedTo has run. The page instance is reused when navigating back
        /// to it, so the title, the app bar texts and _path are set up only on the first arrival.
        /// </summary>
        bool _isFirst = true;

        /// <summary>
        /// Set while leaving the page and while OpenItem_Start drops the connection. Every
        /// *_Finished handler and Thumbnail_Execute check it and return without touching the UI, so
        /// completions that arrive after a disconnect are ignored.
        /// </summary>
        bool _isDisconnecting;

        /// <summary>
        /// True while the multi-select action panel is shown. It is changed only inside the
        /// deferred part of ModeChange, so it lags one dispatcher pass behind a mode switch.
        /// </summary>
        bool _isEditMode;
        /// <summary>
        /// Set at the start of ModeChange and cleared on its dispatcher pass. While it is set, the
        /// SelectionChanged events raised by clearing SelectedItems are ignored, so they neither
        /// open an item nor recount the edit buttons.
        /// </summary>
        bool _isModeChanging;

        // Navigate To によるパラメーター
        string _path;
        /// <summary>
        /// Depth of this folder in App.Model.CurrentFileInfoList. The listing at this position
        /// belongs to this page; entries above it belong to subfolder pages, which OpenItem_Start
        /// opens with _index + 1.
        /// </summary>
        int _index;

        // 初回表示時のログイン状態
        bool _isFirstLogin;

        /// <summary>
        /// Scroll offsets taken from the cached listing on return and applied once the matching
        /// view exists, in Loaded or UpdateListView. Zero means nothing to restore, and each offset
        /// is reset to zero after use.
        /// </summary>
        double _restoreVerticalOffsetList;
        double _restoreVerticalOffsetIcon;

        /// <summary>
        /// Receives the navigation and back-key events. When its BackKeyPress returns true,
        /// OnBackKeyPress skips the rest of its handling.
        /// </summary>
        BackKeyCancel _backKeyCancel = new BackKeyCancel();
        RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        /// <summary>
        /// Queue of picture items that still lack a thumbnail. Thumbnail_Start fills it and each
        /// Thumbnail_Execute removes the head item, so the two request chains started together
        /// never fetch the same item.
        /// </summary>
        List<FileInfoItemViewModel> _getThumbItem = new List<FileInfoItemViewModel>();
       
        /// <summary>
        /// The launcher and the two tasks are created on first use and kept for later opens.
        /// </summary>
        MediaPlayerLauncher _mediaPlayerLauncher;
        WebBrowserTask _webBrowserTask;
        EmailComposeTask _emailTask;

        // 現在の接続先情報
        private NasInfoItemViewModel NasInfo
        {
            // Read through App.Model on each access, so it follows any replacement of the current
            // item, such as the one made in ReturnedFromLogin.
            get { return App.Model.CurrentNasInfoItem; }
        }

        // 現在の接続
        private NasConnection NasConn
        {
            get { return App.Model.CurrentNasConnection; }
        }

        // 選択中のピボットのファイルリスト
        private ListBox FileList
        {
            // The list control behind the pivot page now shown: index 1 is pictures, 2 is videos,
            // and any other index is the all-items page, whose control depends on the icon-view
            // setting. Positions stored by the copy, move and share buttons are resolved back
            // through this property, so they refer to whichever control it returns at that time.
            get
            {
                switch (FilePivot.SelectedIndex)
                {
                    case 1:
                        return PicturesList;
                    case 2:
                        return VideosList;
                    default:
                        if (App.Model.Settings.IconView)
                            return AllIconView;
                        return AllListView;
                }
            }
        }

        // コンストラクタ
        public FilesPage()
        {
            InitializeComponent();

            _backKeyCancel.Initialize();
        }

        // Navigated To 時の処理（ナビゲーションでページが表示されたときのイベント処理）
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Runs on every arrival, first or returning. The steps run in order: first-time setup,
            // trimming of stale cached listings, leaving edit mode, then reading each returned
            // page's result from state. Finally it either loads the listing from the server or
            // reuses the cached one and acts on the returned result.
            base.OnNavigatedTo(e);
            GC.Collect();

            // Sets the page language from the localized resource, so culture-dependent formatting
            // on this page follows it.
            this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

            // Re-enables the page, since every navigation away from here disables it first.
            IsEnabled = true;
            _backKeyCancel.NavigatedTo(e);
            _rotateTransitionExec.NavigatedTo();

            App.Model.CurrentPicturesInfo = null;

            // ファイル選択結果取得
            var oldSelectFileInfo = App.Model.SelectFileInfo;
            // The previous value is kept in oldSelectFileInfo for the overwrite check after a
            // folder choice. Clearing the model copy keeps it from being reused on a later
            // arrival.
            App.Model.SelectFileInfo = null;

            // クエリーストリングからパラメーター取得
            var queryParams = NavigationContext.QueryString;
            // int.Parse throws if "index" is missing or not a number, so every URI leading here
            // must carry it, as the one built by OpenItem_Start does.
            _index = int.Parse(queryParams["index"]);

            // ステート取得
            var state = PhoneApplicationService.Current.State;

            // Navigate From での再取得判定項目をクリア
            _isDisconnecting = false;

            // 暗転と実行ボタン不活性化のフラグ
            var isViewProgress = false;

            // ページ初回処理
            if (_isFirst)
                OnFirstNavigatedTo(e);

            // Applies App.Model.Settings.IconView before any listing is bound. Next, cached
            // listings deeper than this page are dropped, because coming back here means those
            // subfolder pages are gone. For example, with _index 1 and four entries, entries 2 and
            // 3 are removed.
            UpdateListView();

            // 古くなったファイル情報を削除
            if (App.Model.CurrentFileInfoList.Count > _index + 1)
                App.Model.CurrentFileInfoList.RemoveRange(_index + 1, App.Model.CurrentFileInfoList.Count - (_index + 1));
            
            // 表示フォルダが更新されている場合は削除
            if (state.ContainsKey("RefreshFolders"))
            {
                // Move_Finished and Copy_Finished fill "RefreshFolders" with destination paths. If
                // this page's folder is one of them, its cached listing and all deeper ones are
                // dropped so the reload branch below reads it again, and the matched entry is
                // removed from the list.
                var refreshFolders = (List<string>)state["RefreshFolders"];
                for (int i = 0; i < refreshFolders.Count; i++)
                {
                    if (_path == refreshFolders[i])
                    {
                        // Removes from _index to the end. For example, _index 1 with two entries
                        // removes entry 1, which leaves Count equal to _index and selects the
                        // reload branch further down.
                        App.Model.CurrentFileInfoList.RemoveRange(_index, App.Model.CurrentFileInfoList.Count - _index);
                        refreshFolders.RemoveAt(i);
                    }
                }
                // The key is removed once no folder is waiting on it, so a missing key means
                // nothing needs refreshing.
                if (refreshFolders.Count == 0)
                    state.Remove("RefreshFolders");
            }

            // 編集モードならば戻す
            if (_isEditMode)
                ModeChange(false);

            // ログインページ
            if (state.ContainsKey("NasInfo"))
                ReturnedFromLogin();

            // アプリケーションバー更新
            UpdateApplicationBar();

            // 名前確認ページから戻ってきたとき
            var isRename = false;
            // Results from InputNamePage. They stay false and empty unless the state carries a
            // confirmed name.
            var isAddFolder = false;
            var isSameFolder = false;
            var isSameFile = false;
            var startName = "";
            var inputName = "";
            // Each ReturnedFrom* helper removes its own keys, including "Result", so a result is
            // acted on only once. The key tested first ("StartName", "Expires" or "SelectPath") is
            // one that the calling button put in state before leaving.
            if (state.ContainsKey("StartName"))
                ReturnedFromInputName(out startName, out inputName, out isRename, out isAddFolder, out isSameFolder, out isSameFile);

            // 期限ページ
            var doShared = false;
            // The defaults of one day and no selection hold when the expiry page was left without
            // a confirmed result.
            var expiresDay = 1;
            var selectedIndex = -1;
            if (state.ContainsKey("Expires"))
                doShared = ReturnedFromExpires(out expiresDay, out selectedIndex);

            // テキスト確認ページ
            if (state.ContainsKey("Text"))
                state.Remove("Text");

            // フォルダ選択ページ
            var isSelectFolder = false;
            var isCopyMode = false;
            var selectPath = "";
            List<int> selectedIndexes = null;
            // selectedIndexes stays null unless the folder page confirmed, and it is read only
            // when isSelectFolder is true.
            if (state.ContainsKey("SelectPath"))
                isSelectFolder = ReturnedFromSelectFolder(out isCopyMode, out selectPath, out selectedIndexes);

            // 最初からだった場合はすべて読み直し。
            // そうでなければ処理済みのファイルリストを表示するだけ
            if (App.Model.CurrentFileInfoList.Count <= _index)
            {
                // A fresh load sets this flag, which keeps the reuse branch from applying a saved
                // pivot page until the flag is cleared outside this page.
                App.Model.IsRestoreFilePivotIndex = true;

                // 読み込み開始
                App.Model.CurrentFileInfoList.Add(new FileInfoListViewModel());
                // A placeholder listing is added so position _index exists. FileInfoList_Finished
                // reads the placeholder's DoneLimitMessageBox and then replaces it with the loaded
                // listing.
                isViewProgress = true;
                ViewProgress(true);
                // The queued call runs after this handler returns, by which time the overlay has
                // been set visible.
                Dispatcher.BeginInvoke(() =>
                {
                    Confirmation_Start(FileInfoList_Start, null, true);
                });
            }
            else
            {
                // スクロール位置を保存＆初期化
                _restoreVerticalOffsetList = App.Model.CurrentFileInfoList[_index].VerticalOffsetList;
                // The offsets move from the cached listing into the restore fields, and the cached
                // values are zeroed. OnNavigatingFrom treats a zero cached value as not yet saved
                // and captures the live offset then.
                App.Model.CurrentFileInfoList[_index].VerticalOffsetList = 0;
                _restoreVerticalOffsetIcon = App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon;
                App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon = 0;

                // コレクションを設定
                if (!App.Model.CurrentFileInfoList[_index].HasSubCollection)
                    App.Model.CurrentFileInfoList[_index].SetSubCollection(true, true, true);
                // OnNavigatingFrom cleared the sub-collections when the page was left, so they are
                // rebuilt before the listing is bound back to the layout.
                LayoutRoot.DataContext = App.Model.CurrentFileInfoList[_index];

                // 制限表示を再設定
                if (App.Model.CurrentFileInfoList[_index].OverLimitAll)
                    AllIconNotice.Text = string.Format(AppResources.NOTICE_OVERLIMITALL, App.Model.Config.SettingInfo.TileItemsLimit);
                // The notice texts are set again because the listing is bound anew; each one takes
                // the configured tile item limit as its format argument.
                if (App.Model.CurrentFileInfoList[_index].OverLimitPictures)
                    PicturesNotice.Text = string.Format(AppResources.NOTICE_OVERLIMITPICTURES, App.Model.Config.SettingInfo.TileItemsLimit);

                // ピボット位置を再設定
                if (!App.Model.IsRestoreFilePivotIndex && App.Model.CurrentFilePivotIndex >= 0)
                {
                    // The pivot page saved in OnNavigatedFrom is applied only when the flag is
                    // false and an index was saved. Setting the flag afterwards keeps later
                    // arrivals from applying it again.
                    FilePivot.SelectedIndex = App.Model.CurrentFilePivotIndex;
                    App.Model.IsRestoreFilePivotIndex = true;
                }
                
                // 名称ページ処理
                if (isRename || isAddFolder)
                {
                    // A name that matches an existing entry, ignoring case, is refused with a
                    // message, and thumbnail fetching resumes instead.
                    if (isSameFolder || isSameFile)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show(AppResources.TEXT_FILEALREADYEXISTS, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                            Thumbnail_Restart();
                        });
                    }
                    else
                    {
                        isViewProgress = true;
                        ViewProgress(true);
                        Dispatcher.BeginInvoke(() =>
                        {
                            if (isRename)
                            {
                                // A rename goes through the move command with a single source. For
                                // example, _path "/a", start name "x.txt" and input "y.txt" move
                                // "/a/x.txt" to "/a/y.txt".
                                var fromPath = new List<string>();
                                fromPath.Add(_path + "/" + startName);
                                var toPath = _path + "/" + inputName;

                                var moveParam = new object[] { fromPath, toPath };
                                Confirmation_Start(Move_Start, moveParam, true);
                            }
                            else
                            {
                                // A new folder joins the typed name to the current folder, so "/a"
                                // and "new" give "/a/new".
                                var path = _path + "/" + inputName;
                                Confirmation_Start(AddFolder_Start, path, true);
                            }
                        });
                    }
                }
                    // フォルダ選択ページ処理
                else if (isSelectFolder)
                {
                    // Copy or move chosen on SelectFolderPage. selectedIndexes are positions in
                    // the list control recorded by the copy or move button, and they are resolved
                    // back to items here through FileList.
                    isViewProgress = true;
                    ViewProgress(true);
                    Dispatcher.BeginInvoke(() =>
                    {
                        // 選択したファイルのパス取得
                        var selectPaths = new List<string>();
                        var overwriteNames = new List<string>();
                        foreach (var selected in selectedIndexes)
                        {
                            // 取得するパス
                            var item = (FileInfoItemViewModel)FileList.Items[selected];
                            selectPaths.Add(item.Path);

                            // 上書きされるかどうかのチェック
                            foreach (var existingItem in oldSelectFileInfo.All)
                            {
                                // Compares against the listing that the folder page left in
                                // App.Model.SelectFileInfo. Any selected name equal to one of its
                                // entries, ignoring case, is collected for an overwrite warning.
                                if (string.Compare(item.Name, existingItem.Name, true) == 0)
                                    overwriteNames.Add(item.Name);
                            }
                        }
                        if (overwriteNames.Count > 0)
                        {
                            var sb = new StringBuilder();
                            // At most three slots are filled, and the third slot shows "..."
                            // instead of a name. Names A, B, C, D give "A / B / ...", and A, B
                            // give "A / B".
                            for (int i = 0; i < overwriteNames.Count && i < 3; i++)
                            {
                                if (i != 0) sb.Append(" / ");
                                if (i != 2)
                                    sb.Append(overwriteNames[i]);
                                else
                                    sb.Append("...");
                            }
                            var msg = string.Format(AppResources.TEXT_OVERWRITEEXISTING, sb.ToString());
                            var result = MessageBox.Show(msg, AppResources.CAPTION_NOTICE, MessageBoxButton.OKCancel);
                            // Cancelling ends the operation without any server call. The overlay
                            // is hidden, the app bar returns on a later dispatcher pass, and
                            // thumbnail fetching resumes.
                            if (result != MessageBoxResult.OK)
                            {
                                ViewProgress(false);
                                Dispatcher.BeginInvoke(() =>
                                {
                                    ApplicationBar.IsVisible = true;
                                });
                                Thumbnail_Restart();
                                return;
                            }
                        }

                        // The path list and the destination travel in one array. Copy_Start and
                        // Move_Start take paths from the front of the list, one server call per
                        // path.
                        var moveParam = new object[] { selectPaths, selectPath };
                        if (isCopyMode)
                            Confirmation_Start(Copy_Start, moveParam, true);
                        else
                            Confirmation_Start(Move_Start, moveParam, true);
                    });
                }
                    // 共有期限ページ処理
                else if (doShared)
                {
                    isViewProgress = true;
                    ViewProgress(true);
                    Dispatcher.BeginInvoke(() =>
                    {
                        // selectedIndex is the SelectedIndex that ShareButton_Click recorded. The
                        // expiry in days becomes seconds, so 3 days gives 3 * 24 * 60 * 60 =
                        // 259200. The leading true tells SharedUrl_Finished to send the link by
                        // mail.
                        var item = FileList.Items[selectedIndex];
                        var param = new object[] { true, item, expiresDay * 24 * 60 * 60 };
                        Confirmation_Start(SharedUrl_Start, param, true);
                    });
                }
                else
                {
                    // サムネイル取得
                    Thumbnail_Restart();
                }
            }

            // Every branch that started work through ViewProgress leaves the app bar hidden; the
            // completion handlers show it again.
            if (!isViewProgress)
                ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Runs once per page instance. It records the login state at first show for comparison in
        /// OnNavigatingFrom, and reads the folder path from the query only here, so _path stays
        /// fixed for this instance. It also sets the localized app bar texts and the initial state
        /// of the edit panel.
        /// </summary>
        private void OnFirstNavigatedTo(NavigationEventArgs e)
        {
            // ページ初回処理
            _isFirstLogin = NasInfo.IsLogin;

            // パスのタイトルを表示
            var queryParams = NavigationContext.QueryString;
            // The path arrives escaped by HttpWebClientBase.EscapePath (see OpenItem_Start) and is
            // unescaped here with the matching helper.
            _path = HttpWebClientBase.UnescapePath(queryParams["path"]);
            var tokenV = _path.Split('/');
            // The pivot title is the last '/'-separated segment, so "/share/photos" gives
            // "photos". A path ending in '/' gives an empty title.
            FilePivot.Title = tokenV[tokenV.Length - 1];

            // メニュー設定
            var addFolderMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];
            // App bar items are addressed by position. The menu items are 0 login/logout (text set
            // in UpdateApplicationBar), 1 add folder, 2 refresh thumbnails and 3 settings; the
            // buttons are 0 up, 1 view toggle and 2 edit. Reordering the app bar items breaks
            // these casts and every other lookup by position in this class.
            addFolderMenu.Text = AppResources.MENU_ADDFOLDER;
            var refreshThumbMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[2];
            refreshThumbMenu.Text = AppResources.MENU_REFRESHTHUMB;
            var settingsMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[3];
            settingsMenu.Text = AppResources.MENU_SETTINGS;

            // ボタン設定
            var upButton = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            upButton.Text = AppResources.BUTTON_UP;
            var editButton = (ApplicationBarIconButton)ApplicationBar.Buttons[2];
            editButton.Text = AppResources.BUTTON_EDIT;
            
            // 編集パネル
            SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, 0);

            // Nothing is selected yet, so every edit action starts disabled.
            ShareButton.IsEnabled = false;
            CopyButton.IsEnabled = false;
            MoveButton.IsEnabled = false;
            RenameButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;

            _isFirst = false;
        }

        // ページからの戻りで処理が必要かどうか取得
        private bool ReturnedFromLogin()
        {
            // Handles the return from LoginPage, which received a NasInfoItemViewModel under
            // "NasInfo". Returns true only when the login page reported "Ok".
            var ret = false;
            var state = PhoneApplicationService.Current.State;

            // Contains on the state dictionary matches key and value together, so this is true
            // only when "Result" holds the string "Ok".
            if (state.Contains(new KeyValuePair<string, object>("Result", "Ok")))
            {
                ret = true;
                // Cached listings from this page down are dropped, so the folder is read again
                // under the new login.
                App.Model.CurrentFileInfoList.RemoveRange(_index, App.Model.CurrentFileInfoList.Count - _index);

                // ログイン情報を引き継ぎ
                var nasInfo = (NasInfoItemViewModel)state["NasInfo"];
                var nowNasInfo = App.Model.CurrentNasInfoItem;
                // The stored entry is rewritten only when the user, the password or any of the
                // save or auto-login flags differ. The current item's session cookie is carried
                // onto the stored entry, that entry becomes the current item, and the list is
                // written out. When the current index is below zero, nothing is stored.
                if (nasInfo.User != nowNasInfo.User
                    || nasInfo.Password != nowNasInfo.Password
                    || nasInfo.SaveUser != nowNasInfo.SaveUser
                    || nasInfo.SavePassword != nowNasInfo.SavePassword
                    || nasInfo.AutoLogin != nowNasInfo.AutoLogin)
                {
                    var index = App.Model.CurrentNasInfoIndex;
                    if (index >= 0)
                    {
                        nasInfo.CopyTo(App.Model.NasInfoList.Collection[index]);
                        App.Model.NasInfoList.Collection[index].SessionCookie = App.Model.CurrentNasInfoItem.SessionCookie;
                        App.Model.CurrentNasInfoItem = App.Model.NasInfoList.Collection[index];
                        App.Model.NasInfoList.Write();
                    }
                }
            }
            // The keys are removed whether or not the login succeeded, so a cancelled login leaves
            // no result behind.
            state.Remove("Result");
            state.Remove("NasInfo");
            return ret;
        }

        // ページからの戻りで処理が必要かどうか取得
        private void ReturnedFromInputName(out string startName, out string inputName, out bool isRename, out bool isAddFolder, out bool isSameFolder, out bool isSameFile)
        {
            // Serves both rename and add-folder. Any Mode other than "Rename" counts as
            // add-folder.
            isRename = false;
            isAddFolder = false;
            isSameFolder = false;
            isSameFile = false;

            var state = PhoneApplicationService.Current.State;

            startName = "";
            inputName = "";
            if (state.Contains(new KeyValuePair<string, object>("Result", "Ok")))
            {
                // 名称の変更が行われたことを判定
                if (state.Contains(new KeyValuePair<string, object>("Mode", "Rename")))
                {
                    isRename = true;
                }
                else
                {
                    isAddFolder = true;
                }

                // 名称の変更に際して入力された名称および変更前の名称
                startName = (string)state["StartName"];
                inputName = (string)state["InputName"];

                // 同じフォルダ名もしくはファイル名が検出されたかどうか
                foreach (var item in App.Model.CurrentFileInfoList[_index].All)
                {
                    // The typed name is checked against every entry of this folder's listing,
                    // ignoring case, and the first match decides between a folder and a file
                    // clash. For example, "Photos" matching an existing folder "photos" sets
                    // isSameFolder.
                    if (string.Compare(inputName, item.Name, true) == 0)
                    {
                        if (item.IsDirectory)
                            isSameFolder = true;
                        else
                            isSameFile = true;
                        break;
                    }
                }
            }
            // The keys are cleared even on cancel, so leaving the name page without confirming
            // does nothing.
            state.Remove("Mode");
            state.Remove("Result");
            state.Remove("InputName");
            state.Remove("StartName");
        }

        // ページからの戻りで処理が必要かどうか取得
        private bool ReturnedFromExpires(out int expiresDay, out int selectedIndex)
        {
            // Handles the return from ExpiresPage. On "Ok" it returns the chosen day count and the
            // list position saved by ShareButton_Click.
            var ret = false;
            var state = PhoneApplicationService.Current.State;

            // For any result other than "Ok", the defaults stay and false is returned.
            expiresDay = 1;
            selectedIndex = -1;

            if (state.Contains(new KeyValuePair<string, object>("Result", "Ok")))
            {
                ret = true;
                expiresDay = (int)state["Expires"];
                selectedIndex = (int)state["SelectedIndex"];
            }
            state.Remove("Result");
            state.Remove("Expires");
            state.Remove("SelectedIndex");
            return ret;
        }

        // ページからの戻りで処理が必要かどうか取得
        private bool ReturnedFromSelectFolder(out bool isCopyMode, out string selectPath, out List<int> selectedIndexes)
        {
            // Handles the return from SelectFolderPage. "Mode" chooses copy, and any other value
            // is treated as move. "SelectPath" holds the destination path, and "SelectedIndexes"
            // holds the positions saved by the copy or move button.
            var ret = false;
            var state = PhoneApplicationService.Current.State;

            isCopyMode = false;
            selectPath = "";
            selectedIndexes = null;

            if (state.Contains(new KeyValuePair<string, object>("Result", "Ok")))
            {
                ret = true;
                isCopyMode = ((string)state["Mode"] == "Copy");
                selectPath = (string)state["SelectPath"];
                selectedIndexes = (List<int>)state["SelectedIndexes"];
            }
            // Cleared on every return, confirmed or not.
            state.Remove("Result");
            state.Remove("Mode");
            state.Remove("SelectPath");
            state.Remove("SelectedIndexes");
            return ret;
        }

        // コンロトールロード
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the scroll position of whichever all-items view is active once the controls
            // exist. Any exception from finding or scrolling the viewer is swallowed so loading
            // continues.
            try
            {
                _rotateTransitionExec.Loaded(Orientation);

                // スクロール位置を再設定
                if (App.Model.Settings.IconView)
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllIconView);
                    scrollViewer.ScrollToVerticalOffset(_restoreVerticalOffsetIcon);
                    // Zeroed after use so a later UpdateListView does not scroll to the same
                    // offset again.
                    _restoreVerticalOffsetIcon = 0;
                }
                else
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllListView);
                    scrollViewer.ScrollToVerticalOffset(_restoreVerticalOffsetList);
                    _restoreVerticalOffsetList = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        // Navigating From 時の処理（ナビゲーションでページから消えるときのイベント処理）
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // Stops network work first and raises _isDisconnecting so pending completions are
            // ignored. It then saves the scroll positions into the cached listing and releases the
            // listing's bindings.
            base.OnNavigatingFrom(e);
            _rotateTransitionExec.NavigatingFrom();

            // 切断
            _isDisconnecting = true;
            NasConn.Disconnect();

            // If the login state differs from the one seen on first show, "RefreshSharedFolder" is
            // set in state for another page to read.
            var state = PhoneApplicationService.Current.State;

            // ログインしている状態が変更していたらそれを伝える
            if (_isFirstLogin != NasInfo.IsLogin)
                state["RefreshSharedFolder"] = true;

            // スクロール位置を保存
            if (App.Model.Settings.IconView)
            {
                // A cached offset of zero means the offset has not been captured, so the live
                // offset of the visible view is taken. The hidden view's pending restore value is
                // written back so it is not lost. For example, in icon view with
                // _restoreVerticalOffsetList at 300, 300 is stored as VerticalOffsetList.
                if (App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon == 0)
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllIconView);
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon = scrollViewer.VerticalOffset;
                }
                if (_restoreVerticalOffsetList != 0 && App.Model.CurrentFileInfoList[_index].VerticalOffsetList == 0)
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetList = _restoreVerticalOffsetList;
            }
            else
            {
                if (App.Model.CurrentFileInfoList[_index].VerticalOffsetList == 0)
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllListView);
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetList = scrollViewer.VerticalOffset;
                }
                if (_restoreVerticalOffsetIcon != 0 && App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon == 0)
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon = _restoreVerticalOffsetIcon;
            }

            // サブコレクションを削除
            LayoutRoot.DataContext = null;
            // The binding is cleared before the sub-collections, so the controls release them
            // first. OnNavigatedTo rebuilds the sub-collections on return.
            App.Model.CurrentFileInfoList[_index].ClearSubCollection();

        }

        // Navigated From 時の処理（ナビゲーションでページから消えた後のイベント処理）
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Only the overlay is hidden here, and the page stays disabled. The pivot page is
            // saved for OnNavigatedTo to restore.
            base.OnNavigatedFrom(e);

            // 完全切断まで待つ
            NasConn.WaitDisconnected();

            // 暗転のみ終了
            ProgressGrid.Visibility = Visibility.Collapsed;

            // フォーカスを当てていたピボットを保持
            App.Model.CurrentFilePivotIndex = FilePivot.SelectedIndex;
        }

        // プラットフォーム固有のキーの押下時にトリガーされる基本クラスのイベント
        // 例えば、HTML ページを表示していて、そのページにページ履歴がある場合、
        // バック ボタンでページ履歴を戻ることができる
        // HTML ページ履歴がない場合は、予約済みのイベントが発生し、バック ボタンを処理できる
        // アプリケーションがこのイベントを処理し、Cancel プロパティを true に設定した場合、
        // Back ボタンでのナビゲーションは発生しない
        // アプリケーションがこのイベントを処理しない場合は、本当にバックボタンが
        // 押されることとなり、バック ナビゲーションが発生する
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back-key handling runs in this order. First the helper may take the key. While the
            // page is disabled without the overlay, which is the state every navigation from here
            // leaves it in, the key is swallowed. In edit mode the key leaves edit mode instead of
            // navigating. Otherwise the page is disabled and the app bar hidden before the back
            // navigation proceeds.
            base.OnBackKeyPress(e);

            if (_backKeyCancel.BackKeyPress(e))
                return;

            if (!IsEnabled && ProgressGrid.Visibility == Visibility.Collapsed)
            {
                e.Cancel = true;
                return;
            }

            if (_isEditMode)
            {
                e.Cancel = true;
                ModeChange(false);
                return;
            }

            IsEnabled = false;
            ApplicationBar.IsVisible = false;
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);

            // The action panel's placement depends on orientation, so it is laid out again while
            // it is shown.
            if (_isEditMode)
                ViewActionPanel(true);

            _rotateTransitionExec.OrientationChanged(e);
        }

        // ピボットの選択を変更したときのイベント処理
        private void FilePivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view toggle applies only to the all-items page (index 0). Changing pages also
            // leaves edit mode and refreshes the menu enablement for the new page.
            var isAll = false;
            if (FilePivot.SelectedIndex == 0)
                isAll = true;

            var viewButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            if (isAll)
                viewButton.IsEnabled = true;
            else
                viewButton.IsEnabled = false;

            ModeChange(false);
            UpdateApplicationBar();

            var fileInfoList = App.Model.CurrentFileInfoList[_index];
            // The over-limit notice is shown once per listing. The all-items and pictures notices
            // share one flag, so after either is shown, neither appears again for that listing.
            if (!fileInfoList.DoneLimitMessageBox)
            {
                if (fileInfoList.OverLimitAll && FilePivot.SelectedIndex == 0 && App.Model.Settings.IconView)
                {
                    fileInfoList.DoneLimitMessageBox = true;
                    var strMsg = string.Format(AppResources.TEXT_OVERLIMITALL, App.Model.Config.SettingInfo.TileItemsLimit);
                    MessageBox.Show(strMsg, AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                }
                if (fileInfoList.OverLimitPictures && FilePivot.SelectedIndex == 1)
                {
                    fileInfoList.DoneLimitMessageBox = true;
                    var strMsg = string.Format(AppResources.TEXT_OVERLIMITPICTURES, App.Model.Config.SettingInfo.TileItemsLimit);
                    MessageBox.Show(strMsg, AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                }
            }
        }

        // ファイルリストの選択を変更したときのイベント処理
        private void FileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isModeChanging)
                return;

            if (_isEditMode)
            {
                // In edit mode the count drives the buttons: share needs exactly one item, rename
                // needs exactly one and a login, and copy, move and delete need at least one and a
                // login.
                var count = FileList.SelectedItems.Count;
                SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, count);
                ShareButton.IsEnabled = (count == 1);
                RenameButton.IsEnabled = (count == 1 && NasInfo.IsLogin);
                CopyButton.IsEnabled = (count != 0 && NasInfo.IsLogin);
                MoveButton.IsEnabled = (count != 0 && NasInfo.IsLogin);
                DeleteButton.IsEnabled = (count != 0 && NasInfo.IsLogin);
            }
            else
            {
                // In single-select mode a selection acts as a tap. The selection is cleared at
                // once so the same item can be tapped again, and the item from the event is
                // opened. Clearing raises this handler again with SelectedIndex -1, which falls
                // through.
                if (FileList.SelectedIndex != -1)
                {
                    FileList.SelectedIndex = -1;
                    var item = (FileInfoItemViewModel)e.AddedItems[0];
                    OpenItem_Start(item);
                }
            }
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void UpButton_Click(object sender, System.EventArgs e)
        {
            // Disables the page and hides the app bar first, as every navigation from here does.
            // OnBackKeyPress reads that state as a navigation already under way.
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            NavigationService.GoBack();
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void ViewButton_Click(object sender, System.EventArgs e)
        {
            // Before switching, the live offset of the view being left is saved into the cached
            // listing if it has not been captured yet, and the offset of the view about to be
            // shown is zeroed. UpdateListView then scrolls the new view only if a restore value is
            // pending.
            if (App.Model.Settings.IconView)
            {
                if (App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon == 0)
                {
                    var scrollViewerIcon = ControlHelper.FindChild<ScrollViewer>(AllIconView);
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon = scrollViewerIcon.VerticalOffset;
                }
                App.Model.CurrentFileInfoList[_index].VerticalOffsetList = 0;
            }
            else
            {
                if (App.Model.CurrentFileInfoList[_index].VerticalOffsetList == 0)
                {
                    var scrollViewerList = ControlHelper.FindChild<ScrollViewer>(AllListView);
                    App.Model.CurrentFileInfoList[_index].VerticalOffsetList = scrollViewerList.VerticalOffset;
                }
                App.Model.CurrentFileInfoList[_index].VerticalOffsetIcon = 0;
            }

            App.Model.Settings.IconView = !App.Model.Settings.IconView;

            UpdateListView();

            var fileInfoList = App.Model.CurrentFileInfoList[_index];
            if (!fileInfoList.DoneLimitMessageBox)
            {
                // Switching into icon view on the all-items page shows the over-limit notice if
                // this listing has not shown one yet.
                if (fileInfoList.OverLimitAll && FilePivot.SelectedIndex == 0 && App.Model.Settings.IconView)
                {
                    fileInfoList.DoneLimitMessageBox = true;
                    var strMsg = string.Format(AppResources.TEXT_OVERLIMITALL, App.Model.Config.SettingInfo.TileItemsLimit);
                    MessageBox.Show(strMsg, AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                }
            }
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void EditButton_Click(object sender, EventArgs e)
        {
            ModeChange(true);
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void LoginMenu_Click(object sender, EventArgs e)
        {
            // ログイン中学どうかでメニューを判定
            if (!NasInfo.IsLogin)
            {
                // The login page receives a new NasInfoItemViewModel built from the current item.
                // Edits made there take effect only through ReturnedFromLogin.
                IsEnabled = false;
                ApplicationBar.IsVisible = false;
                var state = PhoneApplicationService.Current.State;
                state["NasInfo"] = new NasInfoItemViewModel(App.Model.CurrentNasInfoItem);

                // ログインページへ遷移
                NavigationService.Navigate(new Uri("/LoginPage.xaml", UriKind.Relative));
            }
            else
            {
                // ログアウト
                ViewProgress(true);
                // Logout goes through the connection check first, and error messages are shown if
                // it fails.
                Confirmation_Start(Logout_Start, null, true);
            }
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void AddFolderMenu_Click(object sender, EventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // An empty start name and the "AddFolder" mode make ReturnedFromInputName treat the
            // result as a new folder.
            state["StartName"] = "";
            state["Mode"] = "AddFolder";
            var uri = string.Format("/InputNamePage.xaml?title={0}", AppResources.APPTITLE_ADDFOLDER);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void RefreshThumbMenu_Click(object sender, EventArgs e)
        {
            // Current requests, such as thumbnail fetches, are stopped before the refresh starts.
            // _isDisconnecting stays false here.
            NasConn.Disconnect();

            ViewProgress(true);
            Dispatcher.BeginInvoke(() =>
            {
                Confirmation_Start(RefreshThumb_Start, null, true);
            });
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void SettingsMenu_Click(object sender, EventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            NavigationService.Navigate(new Uri("/SettingsPage.xaml", UriKind.Relative));
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void ShareButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // Only the position is stored, and on return it is looked up again through FileList.
            // The value 1 is stored under "Expires" for the expiry page.
            state["SelectedIndex"] = FileList.SelectedIndex;
            state["Expires"] = 1;
            NavigationService.Navigate(new Uri("/ExpiresPage.xaml", UriKind.Relative));
            // The panel is hidden at once; OnNavigatedTo later leaves edit mode fully through
            // ModeChange(false).
            ActionPanel.Visibility = Visibility.Collapsed;
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // Selected items are stored as positions in FileList.Items. OnNavigatedTo resolves
            // them through FileList after the folder page returns, so they depend on the same list
            // and order being shown then.
            var selectedIndexes = new List<int>();
            foreach (var item in FileList.SelectedItems)
            {
                selectedIndexes.Add(FileList.Items.IndexOf(item));
            }
            state["SelectedIndexes"] = selectedIndexes;
            // The current folder is stored under "SelectPath" and passed escaped in the URI,
            // together with _index. "Mode" selects copy on return.
            state["SelectPath"] = _path;
            state["Mode"] = "Copy";
            var uri = string.Format("/SelectFolderPage.xaml?path={0}&index={1}", HttpWebClientBase.EscapePath(_path), _index);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            ActionPanel.Visibility = Visibility.Collapsed;
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void MoveButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // Same as the copy button, with "Move" as the mode.
            var selectedIndexes = new List<int>();
            foreach (var item in FileList.SelectedItems)
            {
                selectedIndexes.Add(FileList.Items.IndexOf(item));
            }
            state["SelectedIndexes"] = selectedIndexes;
            state["SelectPath"] = _path;
            state["Mode"] = "Move";
            var uri = string.Format("/SelectFolderPage.xaml?path={0}&index={1}", HttpWebClientBase.EscapePath(_path), _index);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            ActionPanel.Visibility = Visibility.Collapsed;
       }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // The selected item's name becomes the start name; on return it is joined to _path to
            // form the move source.
            state["StartName"] = ((FileInfoItemViewModel)FileList.SelectedItem).Name;
            state["Mode"] = "Rename";
            var uri = string.Format("/InputNamePage.xaml?title={0}", AppResources.APPTITLE_RENAME);
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            ActionPanel.Visibility = Visibility.Collapsed;
        }

        // INポインター入力が UI 要素で発生したときに呼び出される
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // On cancel, edit mode ends and nothing is deleted.
            var result = MessageBox.Show(AppResources.TEXT_DELETEFILE, AppResources.CAPTION_DELETE, MessageBoxButton.OKCancel);
            if (result != MessageBoxResult.OK)
            {
                ModeChange(false);
                return;
            }

            // The paths are collected before ModeChange(false) clears the selection.
            var deletePaths = new List<string>();
            foreach (FileInfoItemViewModel item in FileList.SelectedItems)
            {
                deletePaths.Add(item.Path);
            }
            ModeChange(false);

            // Current requests are stopped before the deletes start. The deferred call then shows
            // the overlay and runs the delete chain through the connection check.
            NasConn.Disconnect();
            Dispatcher.BeginInvoke(() =>
            {
                ViewProgress(true);
                Confirmation_Start(Delete_Start, deletePaths, true);
            });
        }
        
        // コマンド開始時の接続確認
        private void Confirmation_Start(NasConnectionCommand.NextProcessDelegate nextProcess, object nextProcessParam, bool doAfterErrorProcess)
        {
            // Entry point for every server operation. The network must be available; a
            // confirmation command then runs, and Confirmation_Finished calls nextProcess with
            // nextProcessParam on success. doAfterErrorProcess decides whether a failure hides the
            // overlay, shows the error and restores the app bar. Thumbnail_Restart passes false,
            // so its failures stay silent.
            string errorMessage;
            if (!NasConn.IsNetworkAvailable(out errorMessage))
            {
                if (doAfterErrorProcess)
                {
                    ViewProgress(false);
                    MessageBox.Show(errorMessage, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                }
                return;
            }

            // The command carries the next step and its parameter through to
            // Confirmation_Finished.
            var command = NasConn.Confirmation_GetCommand();
            command.NasConnectionFinished += Confirmation_Finished;
            command.NextProcess = nextProcess;
            command.NextProcessParam = nextProcessParam;
            command.DoAfterErrorProcess = doAfterErrorProcess;

            NasConn.Confirmation_Execute(command);
        }

        // コマンド終了時の処理
        private void Confirmation_Finished(object sender, NasConnectionEventArgs e)
        {
            // Every *_Finished handler here follows the same pattern. The sender is the command,
            // and results are dropped while disconnecting. Command_Finished and all UI work run
            // through the Dispatcher in the order they are queued.
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // コマンド成功なら次の処理を行う
                if (command.NextProcess != null)
                    Dispatcher.BeginInvoke(() =>
                    {
                        command.NextProcess(command.NextProcessParam);
                    });
            }
            else
            {
                // コマンド失敗なら失敗時に設定されたエラー後処理を実行
                if (command.DoAfterErrorProcess)
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                        ApplicationBar.IsVisible = true;
                    });
            }
        }

        // ログアウトコマンド
        private void Logout_Start(object param)
        {
            var command = NasConn.Logout_GetCommand();
            command.NasConnectionFinished += Logout_Finished;

            NasConn.Logout_Execute(command);
        }

        // ログアウトコマンド終了後処理
        private void Logout_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // On success the stored session cookie is cleared, and the menu text is then set
                // from NasInfo.IsLogin.
                NasInfo.SessionCookie = null;
                Dispatcher.BeginInvoke(() =>
                {
                    UpdateApplicationBar();

                    ViewProgress(false);
                    // The app bar is shown one dispatcher pass after the overlay is hidden.
                    Dispatcher.BeginInvoke(() =>
                    {
                        ApplicationBar.IsVisible = true;
                    });
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                });
            }
        }

        // ファイル情報取得コマンド
        private void FileInfoList_Start(object param)
        {
            var command = NasConn.FileInfoList_GetCommand();
            command.NasConnectionFinished += FileInfoList_Finished;

            // Reads the listing of this page's folder (_path); FileInfoList_Finished stores the
            // result at position _index.
            NasConn.FileInfoList_Execute(command, _path, true, true);
        }

        // ファイル情報取得終了後処理
        private void FileInfoList_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // 読んだ情報を引き継ぎ
                e.FileInfoList.DoneLimitMessageBox = App.Model.CurrentFileInfoList[_index].DoneLimitMessageBox;
                // The new listing replaces the placeholder or old entry at _index but keeps its
                // DoneLimitMessageBox flag. This stops a notice already shown for this folder from
                // reappearing after a reload, such as the one after a delete or move.
                App.Model.CurrentFileInfoList[_index] = e.FileInfoList;

                Dispatcher.BeginInvoke(() =>
                {
                    if (!e.FileInfoList.DoneLimitMessageBox)
                    {
                        // When the all-items icon view holds more items than the tile limit, the
                        // user is offered list view. Choosing OK calls ViewButton_Click, as if the
                        // view button had been pressed.
                        if (e.FileInfoList.OverLimitAll && FilePivot.SelectedIndex == 0 && App.Model.Settings.IconView)
                        {
                            e.FileInfoList.DoneLimitMessageBox = true;
                            var strMsg = string.Format(AppResources.TEXT_CHANGELISTVIEW, App.Model.Config.SettingInfo.TileItemsLimit);
                            var result = MessageBox.Show(strMsg, AppResources.CAPTION_NOTICE, MessageBoxButton.OKCancel);
                            if (result == MessageBoxResult.OK)
                                ViewButton_Click(this, new EventArgs());
                        }
                        if (e.FileInfoList.OverLimitPictures && FilePivot.SelectedIndex == 1)
                        {
                            e.FileInfoList.DoneLimitMessageBox = true;
                            var strMsg = string.Format(AppResources.TEXT_OVERLIMITPICTURES, App.Model.Config.SettingInfo.TileItemsLimit);
                            MessageBox.Show(strMsg, AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                        }
                    }

                    // A newly loaded listing starts at the top, so any pending restore offsets are
                    // discarded.
                    _restoreVerticalOffsetList = 0;
                    _restoreVerticalOffsetIcon = 0;

                    // Binding the new listing replaces whatever the layout showed, including the
                    // placeholder.
                    LayoutRoot.DataContext = e.FileInfoList;

                    if (e.FileInfoList.OverLimitAll)
                        AllIconNotice.Text = string.Format(AppResources.NOTICE_OVERLIMITALL, App.Model.Config.SettingInfo.TileItemsLimit);
                    if (e.FileInfoList.OverLimitPictures)
                        PicturesNotice.Text = string.Format(AppResources.NOTICE_OVERLIMITPICTURES, App.Model.Config.SettingInfo.TileItemsLimit);

                    ViewProgress(false);
                    // The app bar returns one pass after the overlay is hidden. Thumbnails are
                    // fetched only when the listing has pictures.
                    Dispatcher.BeginInvoke(() =>
                    {
                        ApplicationBar.IsVisible = true;
                        if (e.FileInfoList.HasPictures)
                            Thumbnail_Start(null);
                    });
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    // On failure the menus are also refreshed from the current login state.
                    UpdateApplicationBar();
                });
            }
        }

        // サムネイル取得開始
        private void Thumbnail_Start(object param)
        {
            // Rebuilds the queue from the pictures in this listing that have no thumbnail, in
            // listing order.
            _getThumbItem.Clear();
            if (App.Model.CurrentFileInfoList[_index].HasPictures)
            {
                foreach (var item in App.Model.CurrentFileInfoList[_index].Pictures)
                {
                    if (item.Thumbnail == null)
                        _getThumbItem.Add(item);
                }
            }
            // Two calls start two request chains side by side, and each completion takes the next
            // queued item. With an empty queue, both calls do nothing.
            Thumbnail_Execute();
            Thumbnail_Execute();
        }

        // サムネイル再取得が必要な場合に取得
        private void Thumbnail_Restart()
        {
            // アイテムがなければ何もしない
            var hasItem = false;
            // Fetching restarts only when at least one picture lacks a thumbnail, and it goes
            // through the connection check with errors suppressed.
            if (App.Model.CurrentFileInfoList[_index].HasPictures)
            {
                foreach (var item in App.Model.CurrentFileInfoList[_index].Pictures)
                {
                    if (item.Thumbnail == null)
                    {
                        hasItem = true;
                        break;
                    }
                }
            }
            if (!hasItem)
                return;

            // コマンド開始時の接続確認から開始
            Confirmation_Start(Thumbnail_Start, null, false);
        }

        // サムネイル取得コマンド
        private void Thumbnail_Execute()
        {
            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // Takes the head of the queue. An empty queue ends this chain without any further
            // request.
            if (_getThumbItem.Count > 0)
            {
                var item = _getThumbItem[0];
                _getThumbItem.RemoveAt(0);

                var command = NasConn.Thumbnail_GetCommand();
                command.NasConnectionFinished += Thumbnail_Finished;

                NasConn.Thumbnail_Execute(command, item);
            }
        }

        // サムネイル取得終了後処理
        private void Thumbnail_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // After a successful fetch, the item's Icon is cleared and the chain moves on
                    // to the next queued item.
                    e.FileInfoItem.Icon = null;
                    Thumbnail_Execute();
                });
            }
            else if (!command.InnerCommand.Canceled)
            {
                // 失敗しても次を取得（削除等の前の切断で中止した場合は取得しない）
                Dispatcher.BeginInvoke(() => Thumbnail_Execute());
            }
        }

        // 共有コマンド
        private void SharedUrl_Start(object param)
        {
            // param is { isSendMail, item, ttl in seconds }. The share flow builds it with true
            // from the expiry page result. OpenItem_Start builds it with false and the configured
            // TTL to open the file.
            var shareParams = (object[])param;

            var isSendMail = (bool)shareParams[0];
            var item = (FileInfoItemViewModel)shareParams[1];
            var ttl = (int)shareParams[2];

            var command = NasConn.SharedUrl_GetCommand();
            command.NasConnectionFinished += SharedUrl_Finished;
            // The array rides on the command so SharedUrl_Finished can read the mail flag and TTL
            // back.
            command.NextProcessParam = shareParams;

            NasConn.SharedUrl_Execute(command, item, ttl);
        }

        // 共有終了後処理
        private void SharedUrl_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                var item = e.FileInfoItem;
                // The returned text is kept as the item's URL. In mail mode the overlay is hidden
                // and the mail composer opens; otherwise Location_Start fetches the access URL and
                // then opens the item.
                item.Url = e.Text;
                var shareParams = (object[])command.NextProcessParam;
                var isSendMail = (bool)shareParams[0];
                var ttl = (int)shareParams[2];

                // 共有URLをメールで送信
                if (isSendMail)
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        SharedUrl_SendMail(item, ttl);
                        ApplicationBar.IsVisible = true;
                        Thumbnail_Restart();
                    });
                else
                    Dispatcher.BeginInvoke(() =>
                    {
                        Location_Start(item);
                    });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    UpdateApplicationBar();
                    Thumbnail_Restart();
                });
            }
        }

        // 共有のメール送信
        private void SharedUrl_SendMail(FileInfoItemViewModel item, int ttl)
        {
            // Builds the mail body in this order: three blank lines, two fixed text lines, and a
            // line formatted with the item path and the expiry date and time. Then come a blank
            // line, the shared URL and a second link derived from it.
            var sb = new StringBuilder();

            // URLの有効期限
            var date = DateTime.Now;
            // The expiry is local time now plus the TTL in seconds, so a ttl of 86400 moves it one
            // day ahead.
            date = date.AddSeconds(ttl);

            // OPFファイル指定
            var opfPath = "webaxs";
            var pos = item.Url.IndexOf(':');
            if (pos >= 0)
                opfPath += item.Url.Substring(pos);

            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(AppResources.BODY_SHAREDURLMAIL1);
            sb.AppendLine(AppResources.BODY_SHAREDURLMAIL2);
            sb.AppendFormat(AppResources.BODY_SHAREDURLMAIL3, item.Path, date.ToShortDateString(), date.ToShortTimeString());
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(item.Url);
            sb.AppendLine(opfPath);
            sb.AppendLine();

            // 共有URLのメールを送信
            if (_emailTask == null)
                _emailTask = new EmailComposeTask();
            // The task object is reused across shares; only its Body is set before Show.
            _emailTask.Body = sb.ToString();
            _emailTask.Show();
        }

        // ファイルアクセス URL取得コマンド（場所情報）
        private void Location_Start(object param)
        {
            // Fetches the access URL for an item whose shared URL was just created;
            // Location_Finished then opens the item.
            var item = (FileInfoItemViewModel)param;

            var command = NasConn.Location_GetCommand();
            command.NasConnectionFinished += Location_Finished;

            NasConn.Location_Execute(command, item);
        }

        // ファイルアクセス URL取得コマンド（場所情報）終了後処理
        private void Location_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                var item = e.FileInfoItem;
                // The location text replaces the item's URL. The spinner and its text are hidden
                // first. One pass later the overlay goes away, the spinner is made visible again
                // for the next use of the overlay, and the item is opened.
                item.Url = e.Text;
                Dispatcher.BeginInvoke(() =>
                {
                    // プログレスのみ終了
                    WaitProgress.Visibility = Visibility.Collapsed;
                    WaitText.Visibility = Visibility.Collapsed;
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        WaitProgress.Visibility = Visibility.Visible;
                        WaitText.Visibility = Visibility.Visible;
                        OpenItem_Execute(item);
                    });
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                });
            }
        }

        // ファイル削除コマンド
        private void Delete_Start(object param)
        {
            // Deletes one path per server call. The first path is taken off the list and the rest
            // rides on the command, so [a, b] deletes a and passes [b]. Delete_Finished calls this
            // again until the list is empty, then reloads the folder. The list must not be empty
            // on entry.
            var deletePaths = (List<string>)param;

            var command = NasConn.Delete_GetCommand();
            command.NasConnectionFinished += Delete_Finished;
            var deletePath = deletePaths[0];
            deletePaths.RemoveAt(0);
            command.NextProcessParam = deletePaths;

            NasConn.Delete_Execute(command, deletePath);
        }

        // ファイル削除終了後処理
        private void Delete_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                var deletePaths = (List<string>)command.NextProcessParam;
                if (deletePaths.Count > 0)
                    // 次のファイル
                    Dispatcher.BeginInvoke(() =>
                    {
                        Delete_Start(deletePaths);
                    });
                else
                    // ファイル情報再取得
                    Dispatcher.BeginInvoke(() =>
                    {
                        // The reload runs without a new connection check and keeps the overlay up
                        // until FileInfoList_Finished hides it.
                        FileInfoList_Start(null);
                    });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // After a failure, a timed-out session restores only the app bar and menus,
                    // and a server that cannot be found restores only the app bar. Any other error
                    // reloads the listing through the connection check.
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    if (command.IsSessionTimedOut)
                    {
                        ApplicationBar.IsVisible = true;
                        UpdateApplicationBar();
                        return;
                    }
                    if (command.IsNasNotFound)
                    {
                        ApplicationBar.IsVisible = true;
                        return;
                    }

                    // ファイル情報再取得
                    ViewProgress(true);
                    Dispatcher.BeginInvoke(() =>
                    {
                        Confirmation_Start(FileInfoList_Start, null, true);
                    });
                });
            }
        }

        // ファイル移動コマンド
        private void Move_Start(object param)
        {
            // Uses the same one-at-a-time scheme as Delete_Start. fromPaths is shortened in place
            // and the same array is stored on the command, so Move_Finished sees the remaining
            // paths while the destination stays fixed. A rename passes one path and the full new
            // path as the destination.
            var moveParams = (object[])param;

            var command = NasConn.Move_GetCommand();
            command.NasConnectionFinished += Move_Finished;

            // List<string>で複数指定だと動かないため、チェーン実行する
            var fromPaths = (List<string>)moveParams[0];

            var fromPath = fromPaths[0];
            fromPaths.RemoveAt(0);
            var fromPathV = new List<string>();
            fromPathV.Add(fromPath);

            var toPath = (string)moveParams[1];

            // 実行情報を設定
            command.NextProcessParam = moveParams;

            NasConn.Move_Execute(command, fromPathV, toPath);
        }

        // ファイル移動終了後処理
        private void Move_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // 実行情報を用い、チェーン実行
                var moveParams = (object[])command.NextProcessParam;
                var fromPaths = (List<string>)moveParams[0];
                var toPath = (string)moveParams[1];

                // このフォルダの移動ならば表示フォルダを削除するように設定
                if (_path.Length > toPath.Length)
                {
                    var state = PhoneApplicationService.Current.State;
                    if (!state.ContainsKey("RefreshFolders"))
                        state["RefreshFolders"] = new List<string>();
                    var refreshFolders = (List<string>)state["RefreshFolders"];
                    if (refreshFolders.IndexOf(toPath) == -1)
                        refreshFolders.Add(toPath);
                }

                // If paths remain, the next move starts; otherwise this folder is reloaded.
                if (fromPaths.Count > 0)
                    // 次のパス
                    Dispatcher.BeginInvoke(() =>
                    {
                        Move_Start(moveParams);
                    });
                else
                    // ファイル情報再取得
                    Dispatcher.BeginInvoke(() =>
                    {
                        FileInfoList_Start(null);
                    });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // Failure handling matches Delete_Finished: timeout and server-not-found stop
                    // after restoring the bar, and other errors reload the listing.
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    if (command.IsSessionTimedOut)
                    {
                        ApplicationBar.IsVisible = true;
                        UpdateApplicationBar();
                        return;
                    }
                    if (command.IsNasNotFound)
                    {
                        ApplicationBar.IsVisible = true;
                        return;
                    }

                    // ファイル情報再取得
                    ViewProgress(true);
                    Dispatcher.BeginInvoke(() =>
                    {
                        Confirmation_Start(FileInfoList_Start, null, true);
                    });
                });
            }
        }

        // ファイルコビーコマンド
        private void Copy_Start(object param)
        {
            var copyParams = (object[])param;

            var command = NasConn.Copy_GetCommand();
            command.NasConnectionFinished += Copy_Finished;

            // List<string>で複数指定だと動かないため、チェーン実行する
            var fromPaths = (List<string>)copyParams[0];
            // Same in-place shortening as Move_Start, so Copy_Finished reads the remaining paths
            // from the shared array.
            var fromPath = fromPaths[0];
            fromPaths.RemoveAt(0);
            var fromPathV = new List<string>();
            fromPathV.Add(fromPath);

            var toPath = (string)copyParams[1];

            // 実行情報を設定
            command.NextProcessParam = copyParams;

            NasConn.Copy_Execute(command, fromPathV, toPath);
        }

        // ファイルコビー終了後処理
        private void Copy_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // 実行情報を用い、チェーン実行
                var copyParams = (object[])command.NextProcessParam;
                var fromPaths = (List<string>)copyParams[0];
                var toPath = (string)copyParams[1];

                // このフォルダへのコピーならば表示フォルダを削除するように設定
                if (_path.Length > toPath.Length)
                {
                    var state = PhoneApplicationService.Current.State;
                    if (!state.ContainsKey("RefreshFolders"))
                        state["RefreshFolders"] = new List<string>();
                    var refreshFolders = (List<string>)state["RefreshFolders"];
                    if (refreshFolders.IndexOf(toPath) == -1)
                        refreshFolders.Add(toPath);
                }

                // When the last copy is done, this folder is not reloaded. The overlay is hidden,
                // the app bar returns a pass later, and thumbnail fetching resumes.
                if (fromPaths.Count > 0)
                    // 次のパス
                    Dispatcher.BeginInvoke(() =>
                    {
                        Copy_Start(copyParams);
                    });
                else
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        Dispatcher.BeginInvoke(() =>
                        {
                            ApplicationBar.IsVisible = true;
                        });
                        Thumbnail_Restart();
                    });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // A failed copy does not reload the listing; it restores the app bar and menus
                    // and resumes thumbnail fetching.
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    UpdateApplicationBar();
                    Thumbnail_Restart();
                });
            }
        }

        // フォルダ追加コマンド
        private void AddFolder_Start(object param)
        {
            // path is _path joined with the typed name. On success the folder is reloaded, so the
            // new folder appears in the listing.
            var path = (string)param;

            var command = NasConn.AddFolder_GetCommand();
            command.NasConnectionFinished += AddFolder_Finished;

            NasConn.AddFolder_Execute(command, path);
        }

        // フォルダ追加終了後処理
        private void AddFolder_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // ファイル情報再取得
                    FileInfoList_Start(null);
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    UpdateApplicationBar();
                });
            }
        }

        // キャッシュ削除コマンド
        private void RefreshThumb_Start(object param)
        {
            var command = NasConn.RefreshThumb_GetCommand();
            command.NasConnectionFinished += RefreshThumb_Finished;

            // Runs for this folder's path. On success RefreshThumb_Finished clears every picture's
            // thumbnail and icon locally and fetches them again.
            NasConn.RefreshThumb_Execute(command, _path);
        }

        // キャッシュ削除終了後処理
        private void RefreshThumb_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // リストのサムネイルを削除
                    if (App.Model.CurrentFileInfoList[_index].HasPictures)
                        foreach (var item in App.Model.CurrentFileInfoList[_index].Pictures)
                        {
                            item.Thumbnail = null;
                            item.Icon = null;
                        }

                    // 再取得
                    Dispatcher.BeginInvoke(() =>
                    {
                        ViewProgress(false);
                        ApplicationBar.IsVisible = true;
                        // Thumbnail_Start is used instead of Thumbnail_Restart, since every
                        // picture now lacks a thumbnail. It runs without a new connection check.
                        Thumbnail_Start(null);
                    });
                });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    UpdateApplicationBar();
                    Thumbnail_Restart();
                });
            }
        }

        // ファイル取得コマンド
        private void File_Start(object param)
        {
            // 実行情報取得
            var fileParams = (object[])param;
            // param is { isViewText, item }. Only OpenItem_Start builds it, for plain-text files,
            // with isViewText true.
            var isViewText = (bool)fileParams[0];
            var item = (FileInfoItemViewModel)fileParams[1];

            var command = NasConn.File_GetCommand();
            command.NasConnectionFinished += File_Finished;

            // 表示情報を設定
            command.NextProcessParam = fileParams;

            // Downloads into a new MemoryStream, which comes back as
            // command.InnerCommand.DownloadStream. File_ViewText disposes it on success, and
            // File_Finished disposes it on failure.
            NasConn.File_Execute(command, item, new MemoryStream());
        }

        // ファイル取得終了処理
        private void File_Finished(object sender, NasConnectionEventArgs e)
        {
            var command = (NasConnectionCommand)sender;

            // 切断時は、以降の処理を行わない
            if (_isDisconnecting)
                return;

            // コマンド終了処理
            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded)
            {
                // 実行情報を取得
                var item = e.FileInfoItem;
                var fileParams = (object[])command.NextProcessParam;

                // Two nested dispatcher passes queue the text view behind the Command_Finished
                // call queued above. The non-text branch queues an empty callback.
                var isViewText = (bool)fileParams[0];
                // テキスト表示
                if (isViewText)
                {
                    // 次の画面に進まないように暗幕を入れ続ける
                    Dispatcher.BeginInvoke(() =>
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            File_ViewText(item, command.InnerCommand.DownloadStream);
                            ViewProgress(false);
                        });
                    });
                }
                else
                    // 次の処理無し
                    Dispatcher.BeginInvoke(() =>
                    {
                    });
            }
            else
            {
                // 何を実行するにも必要ないのでクローズ
                if (command.InnerCommand.DownloadStream != null)
                    command.InnerCommand.DownloadStream.Dispose();

                Dispatcher.BeginInvoke(() =>
                {
                    ViewProgress(false);
                    MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    ApplicationBar.IsVisible = true;
                    UpdateApplicationBar();
                });
            }
        }

        // テキスト表示
        private void File_ViewText(FileInfoItemViewModel item, Stream stream)
        {
            // Turns the downloaded bytes into HTML text for TextPage. If the first two bytes are a
            // UTF-16 byte-order mark (FF FE or FE FF), the text is read as UTF-16, otherwise as
            // UTF-8. Every character above 127 and each of < > & " ' becomes a numeric character
            // reference, and each line ends with "<br>", so "a<é" becomes "a&#60;&#233;<br>".
            var contents = "";
            try
            {
                stream.Seek(0, SeekOrigin.Begin);

                // エンコード判定
                var readData = new byte[2];
                var readCount = stream.Read(readData, 0, 2);
                // An empty download leaves the contents empty. A read error is swallowed and also
                // leaves them empty, since contents is assigned only after the whole stream has
                // been read.
                if (readCount > 0)
                {
                    Encoding encoding;
                    if ((readData[0] == 0xff && readData[1] == 0xfe)
                        || (readData[0] == 0xfe && readData[1] == 0xff))
                        encoding = new UnicodeEncoding();
                    else
                        encoding = new UTF8Encoding();

                    // 再度先頭に戻って読み込む
                    stream.Seek(0, SeekOrigin.Begin);
                    var stringBuilder = new StringBuilder();
                    // A StreamReader built this way also detects a byte-order mark itself, so a
                    // big-endian mark is read in the right byte order even though UnicodeEncoding
                    // defaults to little-endian.
                    using (var reader = new StreamReader(stream, encoding))
                    {
                        while (true)
                        {
                            var strLine = reader.ReadLine();
                            if (strLine == null)
                                break;
                            foreach (var c in strLine.ToCharArray())
                            {
                                if (Convert.ToInt32(c) > 127
                                    || c == '<' || c == '>' || c == '&' || c == '"' || c == '\'')
                                    stringBuilder.Append("&#" + Convert.ToInt32(c) + ";");
                                else
                                    stringBuilder.Append(c);
                            }
                            stringBuilder.Append("<br>");
                        }
                    }
                    contents = stringBuilder.ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The stream is disposed whether reading succeeded or failed; the reader's using
                // block may already have closed it.
                stream.Dispose();
            }

            // テキスト表示
            IsEnabled = false;
            ApplicationBar.IsVisible = false;
            var state = PhoneApplicationService.Current.State;
            // The text reaches TextPage through state, and OnNavigatedTo removes the "Text" key on
            // return. The item name is escaped for the title query value.
            state["Text"] = contents;
            var uri = string.Format("/TextPage.xaml?title={0}", HttpWebClientBase.EscapePath(item.Name));
            NavigationService.Navigate(new Uri(uri, UriKind.Relative));
        }

        // モード変更
        private void ModeChange(bool isEdit)
        {
            // The switch happens in two passes. The selection and button states change now; the
            // panel layout, the app bar and _isEditMode follow on the dispatcher, so until then
            // _isEditMode still holds the old mode.
            _isModeChanging = true;
            if (!isEdit)
            {
                // 一覧を回しながら選択を外すと例外になり、仮想化された項目にはコンテナーがないので、まとめて外す
                FileList.SelectedItems.Clear();
            }
            else
            {
                // パネルの表示を再設定
                var count = FileList.SelectedItems.Count;
                // The buttons are enabled from the current selection count: exactly one item for
                // share and rename, and one or more for copy, move and delete.
                SelectedText.Text = string.Format(AppResources.FORMAT_SELECTED, count);
                ShareButton.IsEnabled = (count == 1);
                RenameButton.IsEnabled = (count == 1);
                CopyButton.IsEnabled = (count != 0);
                MoveButton.IsEnabled = (count != 0);
                DeleteButton.IsEnabled = (count != 0);
                ApplicationBar.IsVisible = false;
            }
            Dispatcher.BeginInvoke(() =>
            {
                ViewActionPanel(isEdit);
                // After leaving edit mode, the app bar comes back only when no progress overlay is
                // showing.
                if (!isEdit && ProgressGrid.Visibility == Visibility.Collapsed)
                    ApplicationBar.IsVisible = true;
                _isEditMode = isEdit;
                _isModeChanging = false;
            });
        }

        // 操作パネルを見せたり隠したりする
        private void ViewActionPanel(bool isView)
        {
            // Places the action panel by orientation. Portrait puts it in row 1, column 1.
            // LandscapeLeft puts it in column 2 and any other orientation in column 0, each
            // spanning three rows, with that side column 160 pixels wide while shown. Hiding keeps
            // the placement but sets both side columns back to Auto. The list switches between
            // multiple and single selection along with the panel.
            if (isView)
            {
                if (Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
                {
                    LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
                    LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
                    Grid.SetRow(ActionPanel, 1);
                    Grid.SetColumn(ActionPanel, 1);
                    Grid.SetRowSpan(ActionPanel, 1);
                }
                else if (Orientation == PageOrientation.LandscapeLeft)
                {
                    LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
                    LayoutRoot.ColumnDefinitions[2].Width = new GridLength(160, GridUnitType.Pixel);
                    Grid.SetRow(ActionPanel, 0);
                    Grid.SetColumn(ActionPanel, 2);
                    Grid.SetRowSpan(ActionPanel, 3);
                }
                else
                {
                    LayoutRoot.ColumnDefinitions[0].Width = new GridLength(160, GridUnitType.Pixel);
                    LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
                    Grid.SetRow(ActionPanel, 0);
                    Grid.SetColumn(ActionPanel, 0);
                    Grid.SetRowSpan(ActionPanel, 3);
                }
                ActionPanel.Visibility = Visibility.Visible;
                FileList.SelectionMode = SelectionMode.Multiple;
            }
            else
            {
                if (Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
                {
                    LayoutRoot.ColumnDefinitions[0].Width = GridLength.Auto;
                    LayoutRoot.ColumnDefinitions[2].Width = GridLength.Auto;
                    Grid.SetRow(ActionPanel, 1);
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
                FileList.SelectionMode = SelectionMode.Single;
            }
        }

        // アプリケーションバー更新
        private void UpdateApplicationBar()
        {
            // Menu texts and enablement follow the login state and the pivot page. Add folder is
            // enabled only on the all-items page when logged in. Thumbnail refresh is enabled on
            // the all-items and pictures pages when logged in. Both are off on any other page.
            var loginMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];
            if (!NasInfo.IsLogin)
                loginMenu.Text = AppResources.MENU_LOGIN;
            else
                loginMenu.Text = AppResources.MENU_LOGOUT;

            var addFolderMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];
            var refreshThumbMenu = (ApplicationBarMenuItem)ApplicationBar.MenuItems[2];
            if (FilePivot.SelectedIndex == 0)
            {
                addFolderMenu.IsEnabled = NasInfo.IsLogin;
                refreshThumbMenu.IsEnabled = NasInfo.IsLogin;
            }
            else if (FilePivot.SelectedIndex == 1)
            {
                addFolderMenu.IsEnabled = false;
                refreshThumbMenu.IsEnabled = NasInfo.IsLogin;
            }
            else
            {
                addFolderMenu.IsEnabled = false;
                refreshThumbMenu.IsEnabled = false;
            }
        }

        // 一覧更新
        private void UpdateListView()
        {
            // Buttons[1] is the view toggle, so with one button or none the method does nothing.
            if (ApplicationBar.Buttons.Count <= 1)
                return;

            var iconViewButton = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            // Shows one of the two all-items views and sets the toggle to offer the other. A
            // pending scroll offset is applied to the shown view and then cleared. The icon-limit
            // notice is visible only with the icon view.
            if (App.Model.Settings.IconView)
            {
                AllListView.Visibility = Visibility.Collapsed;
                AllIconView.Visibility = Visibility.Visible;
                AllIconNotice.Visibility = Visibility.Visible;
                iconViewButton.Text = AppResources.BUTTON_LISTVIEW;
                iconViewButton.IconUri = new Uri("/Icons/appbar.listview.rest.png", UriKind.Relative);
                if (_restoreVerticalOffsetIcon != 0)
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllIconView);
                    scrollViewer.ScrollToVerticalOffset(_restoreVerticalOffsetIcon);
                    _restoreVerticalOffsetIcon = 0;
                }
            }
            else
            {
                AllIconView.Visibility = Visibility.Collapsed;
                AllIconNotice.Visibility = Visibility.Collapsed;
                AllListView.Visibility = Visibility.Visible;
                iconViewButton.Text = AppResources.BUTTON_ICONVIEW;
                iconViewButton.IconUri = new Uri("/Icons/appbar.iconview.rest.png", UriKind.Relative);
                if (_restoreVerticalOffsetList != 0)
                {
                    var scrollViewer = ControlHelper.FindChild<ScrollViewer>(AllListView);
                    scrollViewer.ScrollToVerticalOffset(_restoreVerticalOffsetList);
                    _restoreVerticalOffsetList = 0;
                }
            }
        }

        // 暗転表示切替
        private void ViewProgress(bool isVisible)
        {
            // Showing the overlay dims the pivot to half opacity and disables the page. Hiding it
            // re-enables the page but leaves the app bar hidden, so callers show the bar again
            // themselves.
            if (isVisible)
            {
                ApplicationBar.IsVisible = false;
                FilePivot.Opacity = 0.5;
                IsEnabled = false;

                ProgressGrid.Visibility = Visibility.Visible;
            }
            else
            {
                ProgressGrid.Visibility = Visibility.Collapsed;
                IsEnabled = true;

                FilePivot.Opacity = 1;
            }
        }

        // 暗転した状態になるコマンド
        private void OpenItem_Start(FileInfoItemViewModel item)
        {
            // Opens a tapped item by type. Folders open a new FilesPage one level deeper, and
            // pictures open PicturesPage at the item's position in the pictures collection. The
            // listed media and document types go to the server, and any other type does nothing.
            if (item.IsDirectory)
            {
                IsEnabled = false;
                ApplicationBar.IsVisible = false;
                // Index _index + 1 gives the subfolder page its own cached listing slot. The two
                // path parts are escaped separately and joined with '/'.
                var uri = string.Format("/FilesPage.xaml?path={0}/{1}&index={2}", HttpWebClientBase.EscapePath(_path), HttpWebClientBase.EscapePath(item.Name), _index + 1);
                NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
            else if (item.TypeId == FileTypeItem.FileTypeId.Picture)
            {
                var foundIndex = -1;
                if (App.Model.CurrentFileInfoList[_index].HasPictures)
                {
                    // A picture that is not in the pictures collection is ignored.
                    foundIndex = App.Model.CurrentFileInfoList[_index].Pictures.IndexOf(item);
                    if (foundIndex < 0)
                        return;
                }
                else
                    return;

                IsEnabled = false;
                ApplicationBar.IsVisible = false;
                var uri = string.Format("/PicturesPage.xaml?path={0}&index={1}&startPictureIndex={2}", HttpWebClientBase.EscapePath(_path), _index, foundIndex);
                NavigationService.Navigate(new Uri(uri, UriKind.Relative));
            }
            else if (item.TypeId == FileTypeItem.FileTypeId.Video
                || item.TypeId == FileTypeItem.FileTypeId.Music
                || item.TypeId == FileTypeItem.FileTypeId.Document
                || item.TypeId == FileTypeItem.FileTypeId.Spreadsheet
                || item.TypeId == FileTypeItem.FileTypeId.Presentation
                || item.TypeId == FileTypeItem.FileTypeId.Pdf
                || item.TypeId == FileTypeItem.FileTypeId.TextPlain
                || item.TypeId == FileTypeItem.FileTypeId.Rtf
                || item.TypeId == FileTypeItem.FileTypeId.Html
                || item.TypeId == FileTypeItem.FileTypeId.Archive)
            {
                // Video and music skip the size limit. For other types, a limit above zero is in
                // megabytes, so 5 gives 5 * 1024 * 1024 = 5242880 bytes, and a larger file is
                // refused with a message.
                if (item.TypeId != FileTypeItem.FileTypeId.Video
                    && item.TypeId != FileTypeItem.FileTypeId.Music)
                {
                    var limit = App.Model.Settings.FileSizeLimit;
                    if (limit > 0)
                    {
                        var limitBytes = (decimal)limit * 1024 * 1024;
                        if (item.Size > limitBytes)
                        {
                            MessageBox.Show(string.Format(AppResources.TEXT_OVERSIZELIMIT, limit), AppResources.CAPTION_NOTICE, MessageBoxButton.OK);
                            return;
                        }
                    }
                }

                // プログレスを表示してネットワークを切る
                ViewProgress(true);
                // _isDisconnecting is raised while the connection stops, so late thumbnail
                // completions are dropped. It is lowered on the next pass, after WaitDisconnected
                // returns and before the new operation starts.
                _isDisconnecting = true;
                NasConn.Disconnect();
                Dispatcher.BeginInvoke(() =>
                {
                    NasConn.WaitDisconnected();
                    _isDisconnecting = false;

                    // Plain text is downloaded and shown in TextPage. Every other listed type gets
                    // a shared URL with the configured TTL and is then opened through
                    // Location_Start and OpenItem_Execute.
                    if (item.TypeId != FileTypeItem.FileTypeId.TextPlain)
                    {
                        var param = new object[] { false, item, App.Model.Config.ConnectionInfo.SharedUrlTtl };
                        Confirmation_Start(SharedUrl_Start, param, true);
                    }
                    else
                    {
                        // テキストは直接読み込み
                        var param = new object[] { true, item };
                        Confirmation_Start(File_Start, param, true);
                    }
                });
            }
        }

        // 暗転した状態での操作
        private void OpenItem_Execute(FileInfoItemViewModel item)
        {
            // Runs with the URL that Location_Finished stored. Video and music play through
            // MediaPlayerLauncher from the absolute URL with all playback controls, and the
            // document types open in the web browser task. Exceptions, such as a URL the Uri
            // constructor rejects, are swallowed.
            if (item.TypeId == FileTypeItem.FileTypeId.Video
                || item.TypeId == FileTypeItem.FileTypeId.Music)
            {
                // 動画再生（OPF任せ）
                try
                {
                    if (_mediaPlayerLauncher == null)
                        _mediaPlayerLauncher = new MediaPlayerLauncher();
                    _mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
                    _mediaPlayerLauncher.Location = MediaLocationType.None;
                    _mediaPlayerLauncher.Media = new Uri(item.Url, UriKind.Absolute);
                    _mediaPlayerLauncher.Show();
                }
                catch (Exception)
                {
                }
            }
            else if (item.TypeId == FileTypeItem.FileTypeId.Document
                || item.TypeId == FileTypeItem.FileTypeId.Spreadsheet
                || item.TypeId == FileTypeItem.FileTypeId.Presentation
                || item.TypeId == FileTypeItem.FileTypeId.Pdf
                || item.TypeId == FileTypeItem.FileTypeId.TextPlain
                || item.TypeId == FileTypeItem.FileTypeId.Rtf
                || item.TypeId == FileTypeItem.FileTypeId.Html 
                || item.TypeId == FileTypeItem.FileTypeId.Archive)
            {
                // 開く（OPF任せ）
                try
                {
                    if (_webBrowserTask == null)
                        _webBrowserTask = new WebBrowserTask();

                    var url = item.Url;
                    var pos = url.IndexOf("/axs/");
                    if (pos != -1)
                    {
                        pos = url.IndexOf('/', pos + 5);
                        if (pos != -1)
                        {
                            var fileName = url.Substring(pos + 1);
                            url = url.Substring(0, pos + 1) + HttpWebClientBase.EscapeData(fileName, true);
                        }
                    }
                    _webBrowserTask.URL = url;
                    _webBrowserTask.Show();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
