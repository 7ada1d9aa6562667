/*
 * Edits a single name and hands it back through PhoneApplicationService.Current.State. The caller
 * supplies the original under "StartName" and a "title" query parameter. This page keeps the text
 * being typed under "InputName" and writes "Result" as "Cancel" on first arrival, then as "Ok"
 * only after Done passes validation. Loaded restores the typed text from state, and TextChanged
 * keeps state and the Done button in step. Both Done and Cancel disable the page and hide the app
 * bar before calling GoBack.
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
using WebAxsW.ViewModels;
using WebAxsW.Resources;


namespace WebAxsW
{
    public partial class InputNamePage : PhoneApplicationPage
    {
        /// <summary>
        /// Stays true until the first OnNavigatedTo on this instance has set the button texts, the
        /// title and the default Result. Later arrivals skip that block, so a Result already
        /// written is kept.
        /// </summary>
        private bool _isFirst = true;
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        /// <summary>
        /// Holds the original name, re-read from state on every arrival; Validation rejects a name
        /// equal to it.
        /// </summary>
        private string _startName;

        // コンストラクター
        public InputNamePage()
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

            IDictionary<string, string> query;
            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;

            if (_isFirst)
            {
                // Buttons are looked up by position: index 0 is Done and index 1 is Cancel. The
                // enable logic elsewhere in this page also uses index 0.
                var button = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
                button.Text = AppResources.BUTTON_DONE;
                button = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
                button.Text = AppResources.BUTTON_CANCEL;

                query = this.NavigationContext.QueryString;

                // Indexing the query string throws if no "title" parameter was passed.
                this.ApplicationTitle.Text = query["title"];

                // Sets the default outcome, so leaving by the back key or by Cancel reports
                // "Cancel".
                state["Result"] = "Cancel";

                _isFirst = false;
            }

            // The indexer and cast require a string to be stored under "StartName" before
            // navigating here.
            _startName = (string)state["StartName"];
        }

        // ページがロードされたときに実行されます。
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            _rotateTransitionExec.Loaded(this.Orientation);

            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;

            // "InputName" is seeded from the start name only when the key is absent. Text typed
            // earlier is therefore restored rather than reset.
            if (!state.ContainsKey("InputName"))
            {
                state["InputName"] = (string)state["StartName"];
            }

            this.NameText.Text = (string)state["InputName"];
            
            var button = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            // Here Done is only turned off for empty text; NameText_TextChanged turns it back on.
            if (String.IsNullOrEmpty(this.NameText.Text))
            {
                button.IsEnabled = false;
            }

            this.NameText.Focus();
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

        // 名前テキストボックスのテキストが変更されたときに実行されます。
        private void NameText_TextChanged(object sender, TextChangedEventArgs e)
        {
            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;
            // Every edit is mirrored to state at once, and Loaded reads that value back.
            state["InputName"] = this.NameText.Text;

            var button = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            if (String.IsNullOrEmpty(this.NameText.Text))
            {
                button.IsEnabled = false;
                return;
            }

            button.IsEnabled = true;
        }

        // 完了ボタンがクリックされたときに実行されます。
        private void DoneButton_Click(object sender, EventArgs e)
        {
            if (!Validation())
            {
                return;
            }

            this.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;

            IDictionary<string, object> state;

            state = PhoneApplicationService.Current.State;
            // "Result" and the final name are written before GoBack, so they are already in state
            // when the previous page is shown.
            state["Result"] = "Ok";
            state["InputName"] = this.NameText.Text;

            this.NavigationService.GoBack();
        }

        // キャンセルボタンがクリックされたとき実行されます。
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.IsEnabled = false;
            this.ApplicationBar.IsVisible = false;
            // Nothing is written to state, so "Result" keeps the "Cancel" set on first arrival.
            this.NavigationService.GoBack();
        }

        // 入力チェックを行います。
        private bool Validation()
        {
            String name;

            name = this.NameText.Text;

            // For example, "a:b" or "x?" is rejected here; both the backslash and '¥' are in the
            // list.
            Char[] invalidchars = { '/', '\\', '¥', '\"', ':', '<', '>', '*', '?', '|', '!' };

            if (name.IndexOfAny(invalidchars) != -1)
            {
                MessageBox.Show(AppResources.TEXT_INVALIDNAME, AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }

            // Only a space in the first position is checked. " abc" is rejected, while "abc " or a
            // name starting with a tab passes.
            if (name.IndexOf(' ') == 0)
            {
                MessageBox.Show(AppResources.TEXT_HEADSPACE, AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }

            // The comparison is ordinal and case-sensitive, so changing "Photos" to "photos"
            // counts as a change.
            if (name == _startName)
            {
                MessageBox.Show(AppResources.TEXT_NOTCHANGEDNAME, AppResources.CAPTION_VALIDATION, MessageBoxButton.OK);
                return false;
            }

            return true;
        }
    }
}
