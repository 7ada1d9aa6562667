// Stand-in for the WP8 SDK's Microsoft.Phone assembly: PhoneApplicationPage/Frame, Pivot, WebBrowser, the Shell (app bar, PhoneApplicationService), Tasks, Info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        /// <summary>The device's: the phone is held upright (it never turns, so OnOrientationChanged is not raised).</summary>
        public PageOrientation Orientation { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }

        internal void BackKey(CancelEventArgs e) { OnBackKeyPress(e); }

        internal override void NavigatedTo(NavigationEventArgs e)
        {
            Orientation = PageOrientation.PortraitUp;
            base.NavigatedTo(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
        /// <summary>
        /// For the host: the hardware back key. The page's OnBackKeyPress may cancel it; else the frame goes back.
        /// False when there is nothing to go back to (the phone would close the app).
        /// </summary>
        public bool RaiseBackKeyPress()
        {
            var e = new CancelEventArgs();
            var page = Content as PhoneApplicationPage;
            if (page != null) page.BackKey(e);
            if (e.Cancel) return true;
            if (!CanGoBack) return false;
            GoBack();
            return true;
        }

        /// <summary>For the host: another app takes the foreground (app switching); the page is navigated from, to it.</summary>
        public void RaiseNavigatedAway()
        {
            var page = Content as Page;
            if (page == null) return;
            page.NavigatingFrom(new NavigatingCancelEventArgs());
            page.NavigatedFrom(new NavigationEventArgs());
        }

        /// <summary>For the host: back to the app; the same page is navigated to again.</summary>
        public void RaiseNavigatedBack()
        {
            var page = Content as Page;
            if (page != null) page.NavigatedTo(new NavigationEventArgs());
        }
    }

    /// <summary>The items are PivotItems; the first is selected as soon as there is one.</summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }

        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && Items.Count > 0) Select(new List<object> { Items[0] }, false);
        }
    }

    public class PivotItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(PivotItem), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    /// <summary>Keeps the page it was given; SaveToString hands it back.</summary>
    public class WebBrowser : Control
    {
        private string _html;
        public void NavigateToString(string html) { _html = html; }
        public string SaveToString() { return _html; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public IList Buttons { get; } = new ArrayList();
        public IList MenuItems { get; } = new ArrayList();
    }

    public class ApplicationBarMenuItem
    {
        public bool IsEnabled { get; set; } = true;
        public string Text { get; set; }
        public event EventHandler Click;

        /// <summary>For the host: a tap on the item (nothing happens while it is disabled).</summary>
        public void RaiseClick()
        {
            if (IsEnabled && Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
    }

    public sealed class LaunchingEventArgs : EventArgs { }
    public sealed class ClosingEventArgs : EventArgs { }

    public sealed class ActivatedEventArgs : EventArgs { }
    public sealed class DeactivatedEventArgs : EventArgs { }

    /// <summary>One of App.xaml's lifetime objects; the host raises its lifecycle events. State survives Deactivated→Activated.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }

        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>For the host: the app's lifecycle as the phone drives it.</summary>
        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        public void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MediaLocationType { None }

    public enum MediaPlaybackControls { All = 31 }

    /// <summary>Launchers hand what they were asked to show to the host (Host.Show).</summary>
    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { Host.Launch("EmailComposeTask: To=" + To + "\nSubject=" + Subject + "\n" + Body); }
    }

    public sealed class WebBrowserTask
    {
        public string URL { get; set; }
        public void Show() { Host.Launch("WebBrowserTask: " + URL); }
    }

    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }
        public MediaLocationType Location { get; set; }
        public MediaPlaybackControls Controls { get; set; }
        public void Show() { Host.Launch("MediaPlayerLauncher: " + Media); }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>The device the stand-in plays.</summary>
    public static class DeviceExtendedProperties
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>
        {
            { "DeviceManufacturer", "Stand-in" }, { "DeviceName", "PhoneHost" },
        };

        public static object GetValue(string propertyName) { return _values[propertyName]; }
    }
}
