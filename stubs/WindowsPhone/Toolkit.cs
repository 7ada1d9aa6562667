// Stand-in for the Windows Phone Toolkit (Microsoft.Phone.Controls.Toolkit): ToggleSwitch, ListPicker, PerformanceProgressBar, GestureListener, transitions.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public enum ListPickerMode { Normal }
    public enum RotateTransitionMode { In90Clockwise, In90Counterclockwise, In180Clockwise, In180Counterclockwise }

    public class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleSwitch), new PropertyMetadata(false));

        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ToggleSwitch), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }
    }

    /// <summary>Always shown closed (Normal); the first item is selected as soon as there is one.</summary>
    public class ListPicker : Selector
    {
        public ListPickerMode ListPickerMode { get; set; }
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ListPicker), null);
        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && Items.Count > 0) Select(new List<object> { Items[0] }, false);
        }
    }

    public class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    public class TransitionFrame : PhoneApplicationFrame { }

    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
        void Stop();
    }

    /// <summary>No animation: the transition completes through the dispatcher once begun.</summary>
    public class RotateTransition
    {
        public RotateTransitionMode Mode { get; set; }
        /// <summary>
        /// The element is ignored and each call returns a new transition; the toolkit's transition
        /// rotates that element.
        /// </summary>
        public ITransition GetTransition(UIElement element) { return new Transition(); }

        private sealed class Transition : ITransition
        {
            private bool _running;
            public event EventHandler Completed;

            public void Begin()
            {
                _running = true;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (_running && Completed != null) Completed(this, EventArgs.Empty);
                    _running = false;
                });
            }

            public void Stop() { _running = false; }
        }
    }

    public class GestureEventArgs : EventArgs
    {
        /// <summary>
        /// Always (0, 0) whatever element is given, while the toolkit returns the touch point
        /// relative to that element, so code that places things by tap position sees the origin
        /// here.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return new Point(0, 0); }
    }

    public class FlickGestureEventArgs : GestureEventArgs
    {
        public FlickGestureEventArgs(double horizontalVelocity, double verticalVelocity)
        {
            HorizontalVelocity = horizontalVelocity;
            VerticalVelocity = verticalVelocity;
        }

        public double HorizontalVelocity { get; private set; }
        public double VerticalVelocity { get; private set; }
        public Orientation Direction { get { return Math.Abs(HorizontalVelocity) >= Math.Abs(VerticalVelocity) ? Orientation.Horizontal : Orientation.Vertical; } }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs { }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
        public Orientation Direction { get; internal set; }
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
        public Orientation Direction { get; internal set; }
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
        /// <summary>
        /// Likewise (0, 0) for either finger index, where the toolkit gives each touch point's
        /// position.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, int index) { return new Point(0, 0); }
    }

    public class PinchGestureEventArgs : PinchStartedGestureEventArgs
    {
        public double DistanceRatio { get; internal set; } = 1.0;
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> GestureBegin;
        public event EventHandler<GestureEventArgs> GestureCompleted;
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<FlickGestureEventArgs> Flick;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        /// <summary>For the host: a tap, as the phone reports it (begin, tap, completed).</summary>
        public void RaiseTap()
        {
            Raise(GestureBegin, new GestureEventArgs());
            Raise(Tap, new GestureEventArgs());
            Raise(GestureCompleted, new GestureEventArgs());
        }

        /// <summary>For the host: a flick, as the phone reports it (begin, drag started, flick, drag completed, completed).</summary>
        public void RaiseFlick(double horizontalVelocity, double verticalVelocity)
        {
            var flick = new FlickGestureEventArgs(horizontalVelocity, verticalVelocity);
            Raise(GestureBegin, new GestureEventArgs());
            Raise(DragStarted, new DragStartedGestureEventArgs());
            Raise(Flick, flick);
            Raise(DragCompleted, new DragCompletedGestureEventArgs { Direction = flick.Direction });
            Raise(GestureCompleted, new GestureEventArgs());
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : GestureEventArgs
        {
            if (handler != null) handler(this, e);
        }
    }

    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static void SetGestureListener(DependencyObject obj, GestureListener value) { obj.SetValue(GestureListenerProperty, value); }
    }
}
