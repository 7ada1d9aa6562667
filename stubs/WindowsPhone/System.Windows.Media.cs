// Stand-in for the WP8 SDK's System.Windows.Media, .Media.Imaging and .Media.Animation (Silverlight for WP): plain values, no rendering or timing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows.Media
{
    public enum Stretch { Uniform }

    public class Brush : DependencyObject { }

    public class FontFamily { }

    public class ImageSource : DependencyObject { }

    public class Transform : DependencyObject { }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));

        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) { return Children(reference).Count(); }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Children(reference).ElementAt(childIndex); }

        private static IEnumerable<DependencyObject> Children(DependencyObject reference)
        {
            return reference is UIElement ? ((UIElement)reference).VisualChildren : Enumerable.Empty<DependencyObject>();
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        /// <summary>The encoded picture given to SetSource (nothing is decoded).</summary>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Only copies the stream's bytes; Silverlight's BitmapSource decodes the picture and takes
        /// its pixel size from it.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            Data = copy.ToArray();
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }
    public enum EasingMode { EaseOut, EaseInOut }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan) { this = default(Duration); TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; private set; }
    }

    public class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public class BackEase : EasingFunctionBase
    {
        public double Amplitude { get; set; }
    }

    public class PowerEase : EasingFunctionBase
    {
        public double Power { get; set; }
    }

    public class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
        public EasingFunctionBase EasingFunction { get; set; }
    }

    /// <summary>
    /// No timing: Begin sets each animation's target property to its end value at once; Completed follows through
    /// the dispatcher while the storyboard is Active (Stop or Pause before that keeps it from completing).
    /// </summary>
    public class Storyboard : Timeline
    {
        private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        private ClockState _state = ClockState.Stopped;
        private int _run;

        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.SetValue(TargetProperty, target); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }

        public ClockState GetCurrentState() { return _state; }

        public void Begin()
        {
            foreach (var animation in Children.OfType<DoubleAnimation>())
            {
                var target = (DependencyObject)animation.GetValue(TargetProperty);
                var path = (PropertyPath)animation.GetValue(TargetPropertyProperty);
                // A missing target, path or property is skipped silently here, whereas
                // Silverlight's Begin throws when it cannot resolve them.
                var dp = target == null || path == null ? null : FindProperty(target, path.Path);
                if (dp != null && animation.To.HasValue) target.SetValue(dp, animation.To.Value);
            }
            _state = ClockState.Active;
            var run = ++_run;
            Dispatcher.BeginInvoke(() =>
            {
                if (run != _run || _state != ClockState.Active) return;
                _state = ClockState.Filling;
                RaiseCompleted();
            });
        }

        /// <summary>
        /// Silverlight's Stop also removes the animated values so the properties return to their
        /// earlier values; here the values Begin set stay.
        /// </summary>
        public void Stop() { _state = ClockState.Stopped; _run++; }
        public void Pause() { _run++; }

        /// <summary>"(Canvas.Left)" names Canvas.LeftProperty; "(TranslateX)" the target's own TranslateXProperty.</summary>
        private static DependencyProperty FindProperty(DependencyObject target, string path)
        {
            var name = path.Trim('(', ')');
            var dot = name.LastIndexOf('.');
            var owner = dot < 0 ? target.GetType()
                : typeof(UIElement).Assembly.GetTypes().FirstOrDefault(t => t.Name == name.Substring(0, dot)) ?? target.GetType();
            var field = owner.GetField(name.Substring(dot + 1) + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return field == null ? null : (DependencyProperty)field.GetValue(null);
        }
    }
}
