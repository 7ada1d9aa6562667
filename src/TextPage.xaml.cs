/*
 * Shows HTML, passed in PhoneApplicationService state under "Text", in a browser control, with the
 * page titled from the unescaped "title" query string. Shared helpers handle back-key cancelling
 * and rotation effects. The page disables itself on the first accepted back press, so further
 * presses are cancelled until it is shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WebAxsW.Net;
using System.Windows.Markup;
using WebAxsW.Resources;
using System.Windows.Threading;

namespace WebAxsW
{
    public partial class TextPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stops the title from being set again when the page is returned to, so the query string
        /// of the first navigation is the one used.
        /// </summary>
        private bool _isFirst = true;

        private BackKeyCancel _backKeyCancel = new BackKeyCancel();

        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextPage()
        {
            InitializeComponent();
            _backKeyCancel.Initialize();
        }

        /// <summary>
        /// ページに移動するときに呼ばれます。
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // 文字列リソースの変更ではアプリケーションバーのボタンの表示が変らないようなので、手動で
            // 言語を変更する。
            base.Language = XmlLanguage.GetLanguage(AppResources.PROPERTY_LANGUAGE);

            // Undoes the disable done by OnBackKeyPress.
            this.IsEnabled = true;

            // 戻るキーの取消し処理を初期化する
            _backKeyCancel.NavigatedTo(e);

            // 回転時の演出を初期化する
            _rotateTransitionExec.NavigatedTo();

            if (_isFirst == true)
            {
                IDictionary<String, String> queryString = this.NavigationContext.QueryString;
                // The query string must hold "title", since the indexer is used without a check.
                this.ApplicationTitle.Text = HttpWebClientBase.UnescapePath(queryString["title"]);

                _isFirst = false;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            _rotateTransitionExec.Loaded(this.Orientation);

            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            // The HTML is reloaded each time Loaded fires; a missing "Text" entry makes the
            // indexer throw, and the cast requires a string.
            String html = (String)state["Text"];
            this.Browser.NavigateToString(html);
        }

        #region オーバーライド：OnNavigatingFrom

        /// <summary>
        /// このページを離れるときに呼ばれるイベント ハンドラーです。
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // 回転時の演出が行われていたら、取消しておく
            _rotateTransitionExec.NavigatingFrom();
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

            // A disabled page has already accepted a back press, so further ones are cancelled
            // until OnNavigatedTo re-enables it.
            if (this.IsEnabled == false)
            {
                // ページはナビゲーションキャンセルを処理するかのどちらかを行います。
                e.Cancel = true;
                return;
            }

            this.IsEnabled = false;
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
    }
}
