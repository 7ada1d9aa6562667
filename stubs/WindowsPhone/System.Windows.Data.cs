// Stand-in for the WP8 SDK's System.Windows.Data (Silverlight for WP): IValueConverter, Binding, BindingExpression.
using System.Globalization;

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
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>A binding set on an element's property (the source side is kept up by the binding runner, to come).</summary>
    public class BindingExpression
    {
        internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
        {
            Target = target;
            TargetProperty = property;
            ParentBinding = binding;
        }

        internal FrameworkElement Target { get; private set; }
        internal DependencyProperty TargetProperty { get; private set; }
        public Binding ParentBinding { get; private set; }

        /// <summary>Writes the target's value back to the source's property the path names (through the converter).</summary>
        public void UpdateSource()
        {
            var source = ParentBinding.Source ?? Target.DataContext;
            var property = source == null || ParentBinding.Path == null ? null : source.GetType().GetProperty(ParentBinding.Path.Path);
            if (property == null || !property.CanWrite) return;
            var value = Target.GetValue(TargetProperty);
            if (ParentBinding.Converter != null) value = ParentBinding.Converter.ConvertBack(value, property.PropertyType, null, CultureInfo.CurrentCulture);
            property.SetValue(source, value);
        }
    }
}
