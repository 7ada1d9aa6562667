/*
 * Sets up the phone application around two shared objects: a model created lazily on first use,
 * and a TransitionFrame used as the root frame. The constructor attaches the unhandled-exception
 * handler, loads the XAML, and then builds the frame. The frame becomes RootVisual only after its
 * first navigation completes. Each lifecycle handler forwards to the method of the same name on
 * the shared model, so the model sees launching, activation, deactivation and closing in the order
 * the platform raises them. Both failure handlers break into an attached debugger and otherwise do
 * nothing.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WebAxsW.Resources;
using WebAxsW.Models;

namespace WebAxsW
{
    public partial class App : Application
    {
        /// <summary>
        /// データ モデルへの容易な参照を提供する、アプリケーションのみのプロパティを提供
        /// </summary>
        /// <returns>アプリケーションのデータ モデル。</returns>
        public static WebAxsModel Model
        {
            // Every caller, the lifecycle handlers included, gets the one instance held in _model,
            // and whichever access comes first creates it.
            get
            {
                // アプリケーションのデータ モデルを最初に使用する時が遅延初期化される
                if (_model == null)
                {
                    _model = new WebAxsModel();
                }
                return _model;
            }
        }
        /// <summary>
        /// アプリケーションのデータ モデル
        /// </summary>
        private static WebAxsModel _model = null;

        /// <summary>
        /// 電話アプリケーションのルート フレームへのアクセスを提供します。
        /// </summary>
        /// <returns>電話アプリケーションのルート フレーム。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// シングルトン アプリケーション オブジェクトを初期化します。これは、実行される手動ロジックの作成最初の行となります。
        /// </summary>
        public App()
        {
            // グローバルな未処理例外をキャッチします。
            UnhandledException += Application_UnhandledException;

            InitializeComponent();
            // Runs after InitializeComponent; any later call returns at once because of the
            // phoneApplicationInitialized flag.
            InitializePhoneApplication();
        }
        // 電話アプリケーションの初期化 (フレームを初期化する場合は、手動は InitializeComponent によって実行されるのを避けてください)
        private bool phoneApplicationInitialized = false;

        #region アプリケーションのライフ タイム イベント ハンドラ

        // 次のコードを起動後、このアプリケーションを起動するときにイベント ハンドラ、起動をに実行されます。
        // このコード初めて起動、この実行されますので、アプリケーションだけを実行できる 1 回のコードを含める
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // If no page has read Model yet, this access creates the model just before its
            // Launching runs.
            Model.Launching();
        }

        // 次のコードは、このアプリケーションを起動するときにアクティブに取る、再開後のイベント ハンドラ。
        // このコードはアプリケーションが悪化した場合は、キャッシュ単にピン止めほうが実行されます。
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            Model.Activated();
        }

        // 次のコードを別の範囲が、一時停止中の状態に移行する場合にこれに非アクティブになり、このアプリケーションを起動するときの Deactivated イベント ハンドラ実行されます。
        // 一時停止中の状態がない Windows 上の Silverlight 電話をできるだけこの行を削除しないように注意してください。
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            Model.Deactivated();
        }

        // 次のコードはこのアプリケーションを閉じるときに実行され、閉じるイベント ハンドラ。
        // このアプリケーションは、実行されているとき、直接または一時停止中の状態している終了する場合、このコードを起動しまたは停止実行されます。
        // このコードは、悪化した場合は、アプリケーションが期待により頻繁に実行されます。
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            Model.Closing();
        }

        #endregion

        #region フレーム ナビゲーション イベント ハンドラ

        // 次のコードは、フレーム間の移行のナビゲーションが失敗した実行されたその結果。制御は、このイベント ハンドラによって残らないように強調する必要があります。
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // e.Handled is never set, so with no debugger attached the failure passes through
            // unchanged.
            if (Debugger.IsAttached)
            {
                // 犯行中のナビゲーションのエラーが発生したので、デバッガを絞込み必要があります。
                Debugger.Break();
            }
        }

        #endregion

        // すべての未処理の例外にコード
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // As with navigation failures, e.Handled stays false, so the exception is not marked
            // as handled here.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 未処理の例外が発生したので、デバッガに含める必要があります。
                System.Diagnostics.Debugger.Break();
            }
        }

        #region 電話アプリケーションの初期化

        // 電話アプリケーションの初期化
        private void InitializePhoneApplication()
        {
            // This guard stops a second frame from being built and keeps the Navigated and
            // NavigationFailed handlers from being attached twice.
            if (phoneApplicationInitialized)
                return;

            // 電話アプリケーションのフレームを登録し、ナビゲーション、および、その他任意の軸のサポートを構成します
            RootFrame = new TransitionFrame();
            // Attaching to Navigated puts off setting RootVisual until the first page has loaded
            // into the frame; CompleteInitializePhoneApplication then detaches itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 電話アプリケーションのナビゲーションフレーム内からのエラーを扱います
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // The flag is set only after both frame handlers are attached.
            phoneApplicationInitialized = true;
        }

        // アプリケーションの UI は、それを起動しない既に初期化されています必要があります。 Main Page および UI そ
        // のコンテンツを含むビジュアル ツリーのルートを（RootPage.xaml）。
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // このハンドラが一度だけ設定されるように、ハンドラの破壊
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
            
            // メイン ページが見つかった場合は、Silverlight アプリケーションのルート ビジュアルを設定します
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;
        }

        #endregion
    }
}
