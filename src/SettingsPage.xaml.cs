using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Threading;

namespace WebAxsW
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created on the first help tap and reused after that.
        /// </summary>
        private Microsoft.Phone.Tasks.WebBrowserTask _webBrowserTask;

        private bool _isFirst = true;
        private BackKeyCancel _backKeyCancel = new BackKeyCancel();
        private RotateTransitionExec _rotateTransitionExec = new RotateTransitionExec();

        public SettingsPage()
        {
            InitializeComponent();
            _backKeyCancel.Initialize();
        }

        // ページに移動したときに実行されます。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(global::WebAxsW.Resources.AppResources.PROPERTY_LANGUAGE);
            IsEnabled = true;

            // バックキーキャンセルの初期化
            _backKeyCancel.NavigatedTo(e);

            // 画面回転エフェクトの初期化
            _rotateTransitionExec.NavigatedTo();

            VersionText.Text = App.Model.Config.SettingInfo.Version;
            CopyrightText.Text = App.Model.Config.SettingInfo.Copyright;

            // Filling only once keeps items from being added again each time the page is returned
            // to.
            if (_isFirst)
            {
                foreach (int interval in App.Model.Config.SettingInfo.SlideShowIntervals)
                {
                    string item = interval.ToString() + global::WebAxsW.Resources.AppResources.UNIT_SLIDESHOWINTERVAL;
                    SlideShowIntervalPicker.Items.Add(item);
                }

                foreach (int limit in App.Model.Config.SettingInfo.FileSizeLimits)
                {
                    string item = limit.ToString() + global::WebAxsW.Resources.AppResources.UNIT_FILESIZELIMIT;
                    FileSizeLimitPicker.Items.Add(item);
                }
                // The no-limit choice comes after every numeric limit, so its index equals the
                // number of FileSizeLimits.
                FileSizeLimitPicker.Items.Add(global::WebAxsW.Resources.AppResources.OPTION_NOLIMIT);

                _isFirst = false;
            }

            // Bound after the picker items exist.
            LayoutRoot.DataContext = App.Model.Settings;
        }

        // フレックス画面（アプリケーションの最上位の要素）にバインドされた読み込みイベントハンドラ
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // 画面回転エフェクトの処理
            _rotateTransitionExec.Loaded(Orientation);
        }

        // 現在のページからナビゲートしようとしているときに実行されます。
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // 画面回転エフェクトの処理
            _rotateTransitionExec.NavigatingFrom();
        }

        // ページの向きが変更されたときに呼び出されます。
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            // 画面回転エフェクトの処理
            _rotateTransitionExec.OrientationChanged(e);
        }

        // インターバルを選択後の処理
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // While either picker is not in Normal mode the page neither cancels the press nor
            // disables itself.
            if (SlideShowIntervalPicker.ListPickerMode != ListPickerMode.Normal ||
                FileSizeLimitPicker.ListPickerMode != ListPickerMode.Normal)
            {
                return;
            }

            // 前画面の画像が表示されるのを防ぐ処理
            if (_backKeyCancel.BackKeyPress(e))
            {
                return;
            }

            if (!IsEnabled)
            {
                e.Cancel = true;
                return;
            }

            IsEnabled = false;
        }

        // ヘルプボタンの処理
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Any failure to show the browser is swallowed, leaving the page as it was.
            try
            {
                if (_webBrowserTask == null)
                {
                    _webBrowserTask = new WebBrowserTask();
                }
                _webBrowserTask.URL = global::WebAxsW.Resources.AppResources.URL_HELP;
                _webBrowserTask.Show();
            }
            catch (System.Exception)
            {
            }
        }

        // コピーライトボタンの処理
        private void CopyrightButton_Click(object sender, RoutedEventArgs e)
        {
            // Input is blocked before navigating so repeated taps and back presses do nothing
            // until the page is shown again.
            IsEnabled = false;
            NavigationService.Navigate(new Uri("/CopyrightPage.xaml", UriKind.Relative));
        }
    }
}
