// Stand-in for the WP8 SDK's System.Windows core (Silverlight for Windows Phone): dependency properties, elements, Application, MessageBox.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue) { Property = property; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        public Type PropertyType { get; private set; }
        internal object DefaultValue;
        internal PropertyChangedCallback Changed;

        /// <summary>
        /// The name and ownerType arguments are ignored and each call returns a new object, so
        /// nothing can be looked up by name; Silverlight keys each registration by name and owner
        /// type.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var p = new DependencyProperty { PropertyType = propertyType };
            p.DefaultValue = typeMetadata != null && typeMetadata.DefaultValue != null ? typeMetadata.DefaultValue
                : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            p.Changed = typeMetadata == null ? null : typeMetadata.PropertyChangedCallback;
            return p;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    /// <summary>A property keeps its value; the changed callback runs when the value changes.</summary>
    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        /// <summary>
        /// Stores the value from any thread, while Silverlight throws UnauthorizedAccessException
        /// when SetValue runs off the UI thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            _values[dp] = value;
            if (!Equals(old, value)) OnPropertyChanged(new DependencyPropertyChangedEventArgs(dp, old, value));
        }

        internal virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Changed != null) e.Property.Changed(this, e);
        }
    }

    public class RoutedEventArgs : EventArgs { }

    public class SizeChangedEventArgs : RoutedEventArgs { }

    public enum Visibility { Visible, Collapsed }
    /// <summary>
    /// HorizontalAlignment has only Center here, so its default value is Center, while Silverlight
    /// also has Left, Right and Stretch, with Stretch the default; VerticalAlignment below likewise
    /// lacks Bottom and Stretch and defaults to Top.
    /// </summary>
    public enum HorizontalAlignment { Center }
    public enum VerticalAlignment { Top, Center }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }
    public enum GridUnitType { Auto, Pixel, Star }
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { OK = 1, Cancel = 2 }

    public struct Point
    {
        public Point(double x, double y) { this = default(Point); X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height) { this = default(Size); Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) { this = default(Thickness); Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { this = default(GridLength); Value = value; GridUnitType = type; }
        public static GridLength Auto { get { return new GridLength(1.0, GridUnitType.Auto); } }
        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    public class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    /// <summary>
    /// Holds no setters or target type, so setting Style on an element changes nothing, while a
    /// Silverlight Style applies its setters.
    /// </summary>
    public class Style { }

    /// <summary>A template kept as written; the XAML loader gives it the means to build its content.</summary>
    public class FrameworkTemplate : DependencyObject
    {
        internal Func<DependencyObject> Factory { get; set; }
        public DependencyObject LoadContent() { return Factory == null ? null : Factory(); }
    }

    public class DataTemplate : FrameworkTemplate { }

    /// <summary>Only the plain values the pages set; no layout or rendering.</summary>
    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }

        public event System.Windows.Input.KeyEventHandler KeyDown;

        /// <summary>
        /// Does nothing, as there is no layout pass to schedule; in Silverlight it marks the
        /// element for a new measure.
        /// </summary>
        public void InvalidateMeasure() { }

        /// <summary>The element's children in the visual tree (VisualTreeHelper).</summary>
        internal virtual IEnumerable<DependencyObject> VisualChildren { get { return Enumerable.Empty<DependencyObject>(); } }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        private readonly Dictionary<DependencyProperty, BindingExpression> _bindings = new Dictionary<DependencyProperty, BindingExpression>();

        /// <summary>The x:Name scope the XAML loader fills on the root it loads; FindName looks up the nearest one.</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        private DependencyObject _parent;
        private UIElement _presented;
        private object _presentedFor;
        private DataTemplate _presentedWith;

        public string Name { get; set; }

        /// <summary>Setting the parent re-reads the bindings below that follow the inherited DataContext.</summary>
        public DependencyObject Parent { get { return _parent; } internal set { _parent = value; OnInheritedChanged(); } }

        /// <summary>Inherited: an element without its own DataContext has its parent's.</summary>
        public object DataContext
        {
            get
            {
                // Only this getter walks up the parents: GetValue(DataContextProperty) gives just
                // the local value or null, whereas Silverlight's GetValue returns the inherited
                // DataContext too.
                var local = ReadLocalValue(DataContextProperty);
                if (local != DependencyProperty.UnsetValue) return local;
                var parent = Parent as FrameworkElement;
                return parent == null ? null : parent.DataContext;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        /// <summary>No layout: the actual size is the size set, or 0.</summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? 0 : Height; } }
        /// <summary>
        /// Margin and the alignments are plain properties with no DependencyProperty, so SetBinding
        /// cannot target them; in Silverlight they are dependency properties.
        /// </summary>
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public Markup.XmlLanguage Language { get; set; }

        public event RoutedEventHandler Loaded;
        public event SizeChangedEventHandler SizeChanged;

        internal void RaiseLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs()); }

        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            BindingExpression binding;
            if (_bindings.TryGetValue(e.Property, out binding)) binding.TargetChanged();
            if (e.Property == DataContextProperty) OnInheritedChanged();
            // Fires whenever Width or Height is set to a different value, NaN included;
            // Silverlight raises SizeChanged after layout, when the rendered size changes.
            if ((e.Property == WidthProperty || e.Property == HeightProperty) && SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs());
        }

        public object FindName(string name)
        {
            for (var e = this; e != null; e = e.Parent as FrameworkElement)
            {
                object found;
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out found) ? found : null;
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var expression = new BindingExpression(this, dp, binding);
            _bindings[dp] = expression;
            expression.Activate();
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression expression;
            return _bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        public virtual void OnApplyTemplate() { }

        /// <summary>The DataContext or the parent changed: the bindings here and below (down to a local DataContext) re-read their source.</summary>
        internal void OnInheritedChanged()
        {
            foreach (var binding in _bindings.Values.Where(b => b.FollowsTree).ToList()) binding.Activate();
            foreach (var child in VisualChildren.OfType<FrameworkElement>())
                if (child.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue) child.OnInheritedChanged();
        }

        /// <summary>
        /// What a content holder shows: an element as it is; other content through its template (built once per
        /// content, the content as the built element's DataContext), or as a TextBlock with its text.
        /// </summary>
        internal UIElement Present(object content, DataTemplate template)
        {
            if (content == null || content is UIElement) return (UIElement)content;
            if (_presented == null || !Equals(_presentedFor, content) || _presentedWith != template)
            {
                _presentedFor = content;
                _presentedWith = template;
                _presented = template != null ? template.LoadContent() as UIElement : new System.Windows.Controls.TextBlock { Text = content.ToString() };
                if (template != null && _presented is FrameworkElement) ((FrameworkElement)_presented).DataContext = content;
                Adopt(_presented);
            }
            return _presented;
        }

        protected virtual Size MeasureOverride(Size availableSize) { return new Size(0, 0); }

        /// <summary>Makes the element the parent of a child it holds (content, panel child, items panel).</summary>
        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element != null) element.Parent = this;
        }
    }

    public sealed class Deployment
    {
        private static readonly Deployment _current = new Deployment();
        private readonly Dispatcher _dispatcher = new Dispatcher();
        public static Deployment Current { get { return _current; } }
        public Dispatcher Dispatcher { get { return _dispatcher; } }
    }

    /// <summary>
    /// Carries no ExceptionObject and no Handled flag, unlike Silverlight's, so a handler can
    /// neither see the exception nor mark it handled.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class Application
    {
        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Loads the embedded XAML a "/Assembly;component/Page.xaml" URI names onto the component (Markup.XamlLoader).</summary>
        public static void LoadComponent(object component, Uri resourceLocator) { Markup.XamlLoader.Load(component, resourceLocator); }

        /// <summary>For the host: an exception the app did not handle, offered to the app's handler.</summary>
        public void RaiseUnhandledException()
        {
            if (UnhandledException != null) UnhandledException(this, new ApplicationUnhandledExceptionEventArgs());
        }
    }

    public static class MessageBox
    {
        /// <summary>Blocks until the host answers (Host.MessageBox); with no host, OK.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Host.MessageBox == null ? MessageBoxResult.OK : Host.MessageBox(messageBoxText, caption, button);
        }
    }
}
