/*
 * Asks for a user name and password for the current NAS, logs in, and then returns to the previous
 * page. LayoutRoot's data context is the NasInfo object kept in PhoneApplicationService state,
 * which Validation and Login_Start also read. A login runs as two chained commands:
 * Confirmation_Start checks the network and connection, and on success its NextProcess runs
 * Login_Start. The finished handlers post their UI work through the Dispatcher and do nothing once
 * _isDisconnecting is set on leaving. The outcome is left in state["Result"].
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Markup;
using WebAxsW.Resources;
using WebAxsW.ViewModels;
using WebAxsW.Models;
using System.Windows.Threading;

namespace WebAxsW
{
    public partial class LoginPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set when the page starts leaving; command callbacks that finish after that return early,
        /// so they neither touch the page nor show errors.
        /// </summary>
        private bool _isDisconnecting;

        /// <summary>
        /// Receives the session cookie after login; the entered credentials are read from
        /// state["NasInfo"] instead.
        /// </summary>
        private NasInfoItemViewModel NasInfo { get { return App.Model.CurrentNasInfoItem; } }

        private NasConnection NasConn { get { return App.Model.CurrentNasConnection; } }

        /// <summary>
        /// True until the first OnNavigatedTo, so button texts, the title and the default "Cancel"
        /// result are set once per page instance, and a later return to this page keeps any result
        /// already stored.
        /// </summary>
        private bool _isFirst = true;

        private BackKeyCancel _backKeyCancel = new BackKeyCancel();

        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            _backKeyCancel.Initialize();
        }

        /// <summary>
        /// ページが表示時或いは戻った際に呼ばれます。
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // 文字列リソースの変更ではアプリケーションバーのボタンの表示が変らないようなので、手動で
            // 言語を変更する。
            base.Language = XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

            // Re-enables the page and app bar, which CancelButton_Click, Login_Successful or
            // OnBackKeyPress turn off before leaving.
            this.IsEnabled = true;
            base.ApplicationBar.IsVisible = true;

            // 戻るキーの取消し処理を初期化する
            _backKeyCancel.NavigatedTo(e);

            // 回転時の演出を初期化する
            _rotateTransitionExec.NavigatedTo();

            // Clears the flag set by OnNavigatingFrom so callbacks of a new login are handled
            // again.
            _isDisconnecting = false;

            IDictionary<string, object> state = PhoneApplicationService.Current.State;

            if (_isFirst == true)
            {
                ApplicationBarIconButton loginButton =
                    base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                loginButton.Text = AppResources.BUTTON_LOGIN;
                ApplicationBarIconButton cancelButton =
                    base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                cancelButton.Text = AppResources.BUTTON_CANCEL;
                ApplicationTitle.Text = App.Model.CurrentNasInfoItem.NasName;
                // Only Login_Successful replaces this with "Ok", so cancelling or backing out
                // leaves "Cancel".
                state["Result"] = "Cancel";

                _isFirst = false;
            }

            // Rebinds on every arrival to the NasInfo object currently in state; the entry must be
            // present, since the dictionary indexer is used without a check.
            LayoutRoot.DataContext = state["NasInfo"];
        }

        /// <summary>
        /// このページがロードされると呼び出されます。
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            _rotateTransitionExec.Loaded(Orientation);
            UserText.Focus();
        }

        #region オーバーライド：OnNavigatingFrom
        /// <summary>
        /// ページを離れる際に呼ばれます。
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // 回転時の演出が行われていたら、取消しておく
            _rotateTransitionExec.NavigatingFrom();

            // Set before Disconnect so that command callbacks finishing from now on are ignored.
            _isDisconnecting = true;
            NasConn.Disconnect();
        }
        #endregion

        #region オーバーライド：OnNavigatedFrom
        /// <summary>
        /// ページを離れた際に呼ばれます。
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Waits for the connection closed in OnNavigatingFrom, then hides any progress left
            // visible by a login that was still running.
            NasConn.WaitDisconnected();

            ProgressGrid.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region オーバーライド：OnBackKeyPress
        /// <summary>
        /// 戻るボタンが押されたときに呼ばれます。
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            if (_backKeyCancel.BackKeyPress(e) == true)
            {
                return;
            }

            // A disabled page with no progress shown is already leaving, through
            // CancelButton_Click, Login_Successful or an earlier back press, so a further back
            // press is cancelled. While progress is shown the back press is allowed, and
            // OnNavigatingFrom then disconnects the running login.
            if (IsEnabled == false && ProgressGrid.Visibility == Visibility.Collapsed)
            {
                // ページはナビゲーションキャンセルを処理するかのどちらかを行います。
                e.Cancel = true;
                return;
            }

            // Disables the page while the back navigation proceeds, so a repeated press falls into
            // the cancel branch above.
            this.IsEnabled = false;
            base.ApplicationBar.IsVisible = false;
        }
        #endregion

        #region オーバーライド：OnOrientationChanged
        /// <summary>
        /// ページの Orientation の値を変更するたびに呼ばれます。
        /// </summary>
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            _rotateTransitionExec.OrientationChanged(e);
        }
        #endregion

        #region ユーザー名テキストボックスのキー押し
        private void UserText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                PasswordText.Focus();
            }
        }
        #endregion

        #region ログインボタン
        private void LoginButton_Click(object sender, EventArgs e)
        {
            if (Validation() == false)
            {
                return;
            }

            // フォーカスをクリアしてIMEの確定状態をキャンセルする
            this.Focus();

            // 一部端末でIMEの描画でプログレスが更新されないため遅延させる
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ViewProgress(true);
                // Login_Start is passed as the next process, and true makes a failed network or
                // connection check restore the page and show the error.
                this.Confirmation_Start(Login_Start, null, true);
            }));
        }
        #endregion

        #region 入力チェック
        private bool Validation()
        {
            NasInfoItemViewModel nasInfo =
                (NasInfoItemViewModel)PhoneApplicationService.Current.State["NasInfo"];

            // User is checked before Password, so with both empty only the user name message
            // appears.
            if (String.IsNullOrEmpty(nasInfo.User) == true)
            {
                MessageBox.Show(AppResources.TEXT_NOTINPUTUSER,
                    AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }
            if (String.IsNullOrEmpty(nasInfo.Password) == true)
            {
                MessageBox.Show(AppResources.TEXT_NOTINPUTPASSWORD,
                    AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }
            return true;
        }
        #endregion

        #region キャンセルボタン
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.IsEnabled = false;
            base.ApplicationBar.IsVisible = false;
            
            // Leaves state["Result"] at "Cancel" as set on the first visit.
            base.NavigationService.GoBack();
        }
        #endregion

        #region 接続確認
        private void Confirmation_Start(
            NasConnectionCommand.NextProcessDelegate nextProcess,
            object nextProcessParam,
            bool doAfterErrorProcess)
        {
            String netErrorMessage;
            // A missing network is reported before any command is created; with
            // doAfterErrorProcess false the failure is silent and the progress view stays as it
            // is.
            if (NasConn.IsNetworkAvailable(out netErrorMessage) == false)
            {
                if (doAfterErrorProcess == true)
                {
                    this.ViewProgress(false);
                    MessageBox.Show(netErrorMessage, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                    // ViewProgress(false) does not restore the app bar, so it is shown again here
                    // once the modal message box closes.
                    base.ApplicationBar.IsVisible = true;
                }
                return;
            }

            NasConnectionCommand command = NasConn.Confirmation_GetCommand();
            command.NasConnectionFinished +=
                new NasConnectionCommand.NasConnectionEventHandler(this.Confirmation_Finished);
            // The next step and its argument travel on the command, so Confirmation_Finished can
            // start it without knowing which flow began the check.
            command.NextProcess = nextProcess;
            command.NextProcessParam = nextProcessParam;
            command.DoAfterErrorProcess = doAfterErrorProcess;

            NasConn.Confirmation_Execute(command);
        }

        private void Confirmation_Finished(object sender, NasConnectionEventArgs e)
        {
            NasConnectionCommand command = (NasConnectionCommand)sender;

            // 切断処理中の場合は何もしない
            if (_isDisconnecting == true)
            {
                return;
            }

            // Command_Finished is queued before the next process or the error display, so it runs
            // ahead of them.
            Dispatcher.BeginInvoke(()=>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded == true)
            {
                if (command.NextProcess != null)
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        command.NextProcess(command.NextProcessParam);
                    });
                }
            }
            else
            {
                // With DoAfterErrorProcess false, a failed check is dropped without restoring the
                // page.
                if (command.DoAfterErrorProcess == true)
                {
                    Dispatcher.BeginInvoke(()=>
                    {
                        this.ViewProgress(false);
                        MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                        base.ApplicationBar.IsVisible = true;
                    });
                }
            }
        }
        #endregion

        #region ユーザー認証
        private void Login_Start(object param)
        {
            NasConnectionCommand command = NasConn.Login_GetCommand();
            command.NasConnectionFinished +=
                new NasConnectionCommand.NasConnectionEventHandler(this.Login_Finished);

            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            NasInfoItemViewModel nasInfo = (NasInfoItemViewModel)state["NasInfo"];
            NasConn.Login_Execute(command, nasInfo.User, nasInfo.Password);
        }

        private void Login_Finished(object sender, NasConnectionEventArgs e)
        {
            NasConnectionCommand command = (NasConnectionCommand)sender;

            // 切断処理中の場合は何もしない
            if (_isDisconnecting == true)
            {
                return;
            }

            Dispatcher.BeginInvoke(() =>
            {
                NasConn.Command_Finished(command);
            });

            if (e.Succeeded == true)
            {
                // The cookie is copied here rather than in a Dispatcher call, so NasInfo holds it
                // before Login_Successful runs.
                if (command.InnerCommand.Cookies != null)
                {
                    // クッキーに含まれるセッションクッキーを取得する
                    this.NasInfo.SessionCookie = command.InnerCommand.Cookies["webaxs_session"];
                }

                Dispatcher.BeginInvoke(()=>
                {
                    this.Login_Successful();
                });
                return;
            }

            // A failed login restores the page and shows the message; Result stays "Cancel".
            Dispatcher.BeginInvoke(() =>
            {
                this.ViewProgress(false);
                MessageBox.Show(e.Text, AppResources.CAPTION_ERROR, MessageBoxButton.OK);
                base.ApplicationBar.IsVisible = true;
            });
        }

        private void Login_Successful()
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            state["Result"] = "Ok";

            // 保存設定に従ってユーザー情報を整える
            NasInfoItemViewModel nasInfo = (NasInfoItemViewModel)state["NasInfo"];
            // Credentials are kept only where the matching save flag is on and a value exists.
            // Example: SaveUser true with an empty User turns off SaveUser, SavePassword and
            // AutoLogin; the password step then sees SavePassword false and clears Password.
            if (nasInfo.SaveUser == false)
            {
                nasInfo.User = "";
            }
            else
            {
                if (String.IsNullOrEmpty(nasInfo.User) == true)
                {
                    nasInfo.SaveUser = false;
                    nasInfo.SavePassword = false;
                    nasInfo.AutoLogin = false;
                }
            }
            // An empty password with SavePassword on also turns off AutoLogin; when SavePassword
            // is already off, only Password is cleared and AutoLogin is left as is.
            if (nasInfo.SavePassword == false)
            {
                nasInfo.Password = "";
            }
            else
            {
                if (String.IsNullOrEmpty(nasInfo.Password) == true)
                {
                    nasInfo.SavePassword = false;
                    nasInfo.AutoLogin = false;
                }
            }

            // ページを閉じる
            this.IsEnabled = false;
            base.ApplicationBar.IsVisible = false;

            // Progress stays visible here; OnNavigatedFrom collapses it after the page is left.
            base.NavigationService.GoBack();
        }
        #endregion

        #region ビューのプログレス
        /// <summary>
        /// Showing dims the title and content to half opacity and disables the page. Hiding
        /// restores both and enables the page, but leaves the app bar hidden for the caller to
        /// show.
        /// </summary>
        private void ViewProgress(bool isVisible)
        {
            if (isVisible == true)
            {
                base.ApplicationBar.IsVisible = false;
                this.TitlePanel.Opacity = 0.5;
                this.ContentPanel.Opacity = 0.5;
                this.IsEnabled = false;
                this.ProgressGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.ProgressGrid.Visibility = Visibility.Collapsed;
                this.IsEnabled = true;
                this.ContentPanel.Opacity = 1.0;
                this.TitlePanel.Opacity = 1.0;
            }
        }
        #endregion
    }
}
