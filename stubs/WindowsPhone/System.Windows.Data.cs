// Stand-in for the WP8 SDK's System.Windows.Data (Silverlight for WP): IValueConverter, Binding, BindingExpression.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>
    /// A binding set on an element's property: the target follows the source (Source or the inherited DataContext,
    /// then each step of the dotted path, static properties too), re-read on INotifyPropertyChanged;
    /// TwoWay writes the target's changes back. The converter is called only for a non-null source value.
    /// </summary>
    public class BindingExpression
    {
        private readonly List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>> _listening = new List<KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>>();
        private bool _busy;
        private bool _applied;

        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            Target = target;
            TargetProperty = property;
            ParentBinding = binding;
        }

        internal FrameworkElement Target { get; private set; }
        internal DependencyProperty TargetProperty { get; private set; }
        public Binding ParentBinding { get; private set; }

        /// <summary>True when the source is the inherited DataContext (it changes with the tree).</summary>
        internal bool FollowsTree { get { return ParentBinding.Source == null; } }

        /// <summary>Walks the path from the source; owner and property are those of the last step.</summary>
        private bool Walk(bool listen, out object owner, out PropertyInfo property, out object value)
        {
            owner = null;
            property = null;
            var b = ParentBinding;
            value = b.Source ?? Target.DataContext;
            if (value == null) return false;
            foreach (var part in b.Path.Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null) return false;
                owner = value;
                var notify = owner as INotifyPropertyChanged;
                if (listen && notify != null)
                {
                    var name = part;
                    PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Activate(); };
                    notify.PropertyChanged += handler;
                    _listening.Add(new KeyValuePair<INotifyPropertyChanged, PropertyChangedEventHandler>(notify, handler));
                }
                property = owner.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (property == null) return false;
                value = property.GetValue(owner);
            }
            return true;
        }

        /// <summary>(Re)reads the source and sets the target; a source that is gone resets the target once set.</summary>
        internal void Activate()
        {
            foreach (var l in _listening) l.Key.PropertyChanged -= l.Value;
            _listening.Clear();
            object owner, value;
            PropertyInfo property;
            if (Walk(true, out owner, out property, out value))
            {
                if (value != null && ParentBinding.Converter != null)
                    value = ParentBinding.Converter.Convert(value, TargetProperty.PropertyType, null, CultureInfo.CurrentCulture);
                SetTarget(value);
                _applied = true;
            }
            else if (_applied)
            {
                SetTarget(null);
                _applied = false;
            }
        }

        private void SetTarget(object value)
        {
            var type = Nullable.GetUnderlyingType(TargetProperty.PropertyType) ?? TargetProperty.PropertyType;
            if (value == null) value = Nullable.GetUnderlyingType(TargetProperty.PropertyType) != null ? null : TargetProperty.DefaultValue;
            else if (!type.IsInstanceOfType(value)) value = type == typeof(string) ? value.ToString() : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            var was = _busy;
            _busy = true;
            try { Target.SetValue(TargetProperty, value); }
            finally { _busy = was; }
        }

        /// <summary>The target property changed: TwoWay writes it back (not while the binding itself sets it).</summary>
        internal void TargetChanged()
        {
            if (!_busy && ParentBinding.Mode == BindingMode.TwoWay) UpdateSource();
        }

        /// <summary>Writes the target's value back to the source's property the path names (through the converter).</summary>
        public void UpdateSource()
        {
            object owner, ignored;
            PropertyInfo property;
            if (_busy || !Walk(false, out owner, out property, out ignored) || property == null || !property.CanWrite) return;
            var value = Target.GetValue(TargetProperty);
            if (ParentBinding.Converter != null) value = ParentBinding.Converter.ConvertBack(value, property.PropertyType, null, CultureInfo.CurrentCulture);
            if (value == null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null) return;
            _busy = true;
            try { property.SetValue(owner, value); }
            finally { _busy = false; }
        }
    }
}
