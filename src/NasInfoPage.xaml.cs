/*
 * Edits the NasInfoItemViewModel stored in PhoneApplicationService.Current.State under "NasInfo",
 * which is set as the page's DataContext. The page switches to the edit title when "Mode" is
 * "Edit". Save runs Validation, which checks the name and access info, then normalises the user,
 * password and auto-login fields on that same object before "Result" becomes "Ok". Cancel and the
 * back key leave "Result" at the "Cancel" written on first arrival. IsEnabled and app bar
 * visibility are cleared on leaving and restored on each arrival.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Markup;
using WebAxsW.ViewModels;
using WebAxsW.Resources;


namespace WebAxsW
{
    public partial class NasInfoPage : PhoneApplicationPage
    {

        /// <summary>
        /// Limits the title, button texts and default Result to the first arrival on this instance.
        /// </summary>
        private bool _isFirst = true;
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        // コンストラクター
        public NasInfoPage()
        {
            InitializeComponent();

            _backKeyCancel.Initialize();
        }

        // このページに移動したときに実行されます。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            this.Language = XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

            this.IsEnabled = true;
            this.ApplicationBar.IsVisible = true;

            _backKeyCancel.NavigatedTo(e);

            _rotateTransitionExec.NavigatedTo();

            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;

            if (_isFirst)
            {
                // The pair test matches only when the stored value equals the string "Edit"; any
                // other value leaves the title from the page markup.
                if (state.Contains(new KeyValuePair<string, object>("Mode", "Edit")))
                {
                    this.PageTitle.Text = AppResources.PAGETITLE_EDITNASINFO;
                }

                var button = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                button.Text = AppResources.BUTTON_SAVE;
                button = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                button.Text = AppResources.BUTTON_CANCEL;

                state["Result"] = "Cancel";

                _isFirst = false;
            }

            // The picker items and DataContext are set on every arrival. Because DataContext is
            // the state object itself, Validation later sees the same instance the page is bound
            // to.
            NasIconPicker.ItemsSource = App.Model.Config.NasTypeList.Collection;
            LayoutRoot.DataContext = state["NasInfo"];
        }

        // ページがロードされたときに実行されます。
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            _rotateTransitionExec.Loaded(this.Orientation);
        }

        // このページが閉じられるときに実行されます。
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            _rotateTransitionExec.NavigatingFrom();
        }

        // ハードウェアのバックキーが押されたときに実行されます。
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // While the icon picker is in any mode other than Normal, the handler returns before
            // touching e or IsEnabled. That press neither disables the page nor causes a later
            // press to be cancelled.
            if (NasIconPicker.ListPickerMode != ListPickerMode.Normal)
            {
                return;
            }

            if (_backKeyCancel.BackKeyPress(e))
            {
                return;
            }

            if (!this.IsEnabled)
            {
                e.Cancel = true;
                return;
            }

            this.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;
        }

        // オリエンテーションを切り替えるときに実行されます。
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);

            _rotateTransitionExec.OrientationChanged(e);
        }

        // アクセス名のテキストボックスでキーが押されたときに実行されます。
        private void NasNameText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Pressing Enter in the name box moves focus to the access info box.
            if (e.Key.Equals(System.Windows.Input.Key.Enter))
            {
                this.AccessInfoText.Focus();
            }
        }

        // 完了ボタンがクリックされたときに実行されます。
        private void SaveButton_Click(object sender, EventArgs e)
        {
            if (!Validation())
            {
                return;
            }

            this.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;

            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;
            // No copy is made: edits already sit in the "NasInfo" object, so only the result flag
            // is written.
            state["Result"] = "Ok";

            this.NavigationService.GoBack();
        }

        // キャンセルボタンがクリックされたとき実行されます。
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;
            this.NavigationService.GoBack();
        }

        // 入力チェックを行います。
        private bool Validation()
        {
            IDictionary<string, object> state;
            NasInfoItemViewModel nasInfo;

            state = PhoneApplicationService.Current.State;
            nasInfo = (NasInfoItemViewModel)state["NasInfo"];

            // The name is checked before the access info, so when both are empty only the name
            // message is shown.
            if (String.IsNullOrEmpty(nasInfo.NasName))
            {
                MessageBox.Show(AppResources.TEXT_NOTINPUTNAME, AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }

            if (String.IsNullOrEmpty(nasInfo.AccessInfo))
            {
                MessageBox.Show(AppResources.TEXT_NOTINPUTBNASNAME, AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }

            // For example, SaveUser true, User "", SavePassword true and Password "x" turns
            // SaveUser, SavePassword and AutoLogin off here. The next block then sees SavePassword
            // false and clears Password to "". This order matters because this block can switch
            // SavePassword off before it is tested.
            if (!nasInfo.SaveUser)
            {
                nasInfo.User = "";
            }
            else if (String.IsNullOrEmpty(nasInfo.User))
            {
                nasInfo.SaveUser = false;
                nasInfo.SavePassword = false;
                nasInfo.AutoLogin = false;
            }

            if (!nasInfo.SavePassword)
            {
                nasInfo.Password = "";
            }
            else if (String.IsNullOrEmpty(nasInfo.Password))
            {
                nasInfo.SavePassword = false;
                nasInfo.AutoLogin = false;
            }

            // The registration time is restamped on every successful save, including edits of an
            // existing entry.
            nasInfo.RegistDate = DateTime.Now;

            return true;
        }
    }
}
