// Stand-in for the WP8 SDK's System.Windows.Navigation and the Page/Frame of System.Windows.Controls (Silverlight for WP).
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Navigation;
using System.Xml;

namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationEventArgs : EventArgs { }

    public class NavigatingCancelEventArgs : CancelEventArgs { }

    public class NavigationFailedEventArgs : EventArgs { }

    /// <summary>The query string of the URI the page was navigated to; values as written in the URI.</summary>
    public sealed class NavigationContext
    {
        internal NavigationContext(Uri uri)
        {
            var text = uri.OriginalString;
            var q = text.IndexOf('?');
            QueryString = new Dictionary<string, string>();
            if (q < 0) return;
            foreach (var pair in text.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                QueryString[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? "" : pair.Substring(eq + 1);
            }
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly System.Windows.Controls.Frame _frame;
        internal NavigationService(System.Windows.Controls.Frame frame) { _frame = frame; }

        public bool Navigate(Uri source) { return _frame.Navigate(source); }
        public void GoBack() { _frame.GoBack(); }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal virtual void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    /// <summary>
    /// Navigation as the phone does it, one step at a time through the dispatcher: Navigate finds the page class by
    /// the x:Class of the embedded XAML the URI names, creates it, and calls OnNavigatingFrom (Cancel honoured),
    /// OnNavigatedFrom, OnNavigatedTo, then Loaded; GoBack returns to the same page instance.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly List<KeyValuePair<Uri, Page>> _backStack = new List<KeyValuePair<Uri, Page>>();

        public Uri Source { get; private set; }
        public bool CanGoBack { get { return _backStack.Count > 0; } }
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Go(source, null));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("No entries in back stack.");
            Dispatcher.BeginInvoke(() =>
            {
                if (!CanGoBack) return;
                var entry = _backStack[_backStack.Count - 1];
                Go(entry.Key, entry.Value);
            });
        }

        /// <summary>To a new page (page null) or back to the one given, which is the top of the back stack.</summary>
        private void Go(Uri uri, Page page)
        {
            var back = page != null;
            var current = Content as Page;
            var navigating = new NavigatingCancelEventArgs();
            if (current != null) current.NavigatingFrom(navigating);
            if (navigating.Cancel) return;
            try
            {
                if (page == null) page = (Page)Activator.CreateInstance(PageType(uri));
            }
            catch (Exception)
            {
                if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                throw;
            }
            var e = new NavigationEventArgs();
            if (back) _backStack.RemoveAt(_backStack.Count - 1);
            else if (current != null) _backStack.Add(new KeyValuePair<Uri, Page>(Source, current));
            if (current != null) current.NavigatedFrom(e);
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(uri);
            Source = uri;
            Content = page;
            if (Navigated != null) Navigated(this, e);
            page.NavigatedTo(e);
            Dispatcher.BeginInvoke(() => { if (Content == page) page.RaiseLoaded(); });
        }

        /// <summary>The x:Class of the XAML embedded under the URI's path ("/MainPage.xaml"), in the app's assembly.</summary>
        private static Type PageType(Uri uri)
        {
            var path = uri.OriginalString.Split('?')[0];
            var assembly = Application.Current.GetType().Assembly;
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No XAML resource " + path);
                var reader = XmlReader.Create(stream);
                reader.MoveToContent();
                var name = reader.GetAttribute("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
                return assembly.GetType(name, true);
            }
        }
    }
}
