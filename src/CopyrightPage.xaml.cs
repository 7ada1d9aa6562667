using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Markup;
using System.Xml.Linq;
using WebAxsW.Resources;

namespace WebAxsW
{
    public partial class CopyrightPage : PhoneApplicationPage
    {
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        // コンストラクター
        public CopyrightPage()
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

            _backKeyCancel.NavigatedTo(e);

            _rotateTransitionExec.NavigatedTo();
        }

        // ページがロードされたときに実行されます。
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            _rotateTransitionExec.Loaded(this.Orientation);

            try
            {
                XElement copyright = XElement.Load("Config/Copyright.xml");

                // The explicit string cast of an XElement gives the concatenation of all its
                // descendant text. Tags of any child elements are dropped, so only text content
                // reaches the browser.
                string copyrightText = (string)copyright;

                Browser.NavigateToString(copyrightText);
            }
            catch (Exception)
            {
            }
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

            // When the helper returns true, the handler returns at once and the enable check below
            // is skipped.
            if (_backKeyCancel.BackKeyPress(e))
            {
                return;
            }

            // A back press that arrives after an earlier one has already disabled the page is
            // cancelled. IsEnabled becomes true again only in OnNavigatedTo.
            if (!this.IsEnabled)
            {
                e.Cancel = true;
                return;
            }

            this.IsEnabled = false;
        }

        // オリエンテーションを切り替えるときに実行されます。
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);

            _rotateTransitionExec.OrientationChanged(e);
        }
    }
}
