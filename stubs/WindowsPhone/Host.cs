// Stand-in for the phone's own side of the WP8 SDK (no SDK type of its own): where the stand-in meets the host that plays the phone.
using System.Windows.Threading;

namespace System.Windows
{
    /// <summary>
    /// The host (stubs/PhoneHost, or a test) plugs in here: it answers message boxes, is handed what launchers show,
    /// and runs the one UI queue (Dispatcher.RunPending / WaitForWork) on its own thread. The rest it reaches through
    /// the "Raise..." members: navigation and the back key on Application.Current.RootVisual (the PhoneApplicationFrame:
    /// Navigate, RaiseBackKeyPress, RaiseNavigatedAway/Back on switching apps), taps (ButtonBase / ApplicationBarMenuItem.RaiseClick, GestureListener.RaiseTap,
    /// RaiseFlick), the lifecycle (PhoneApplicationService.RaiseLaunching ...).
    /// </summary>
    public static class Host
    {
        /// <summary>Answers MessageBox.Show (text, caption, buttons); blocks the UI thread as the phone does.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> MessageBox { get; set; }

        /// <summary>Handed what a launcher was asked to show (e.g. "WebBrowserTask: http://...").</summary>
        public static Action<string> Show { get; set; }

        /// <summary>The UI thread's queue: BeginInvoke work, navigation steps and timer ticks wait here until the host runs them.</summary>
        public static Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        /// <summary>The phone's saved-pictures folder (MediaLibrary.SavePicture writes there).</summary>
        public static string SavedPicturesFolder { get; set; } = "SavedPictures";

        internal static void Launch(string what)
        {
            if (Show != null) Show(what);
        }
    }
}
