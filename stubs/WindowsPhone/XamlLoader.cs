// Stand-in for the WP8 SDK's XAML loading behind Application.LoadComponent: builds an embedded XAML's elements onto its root object.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Plain XAML: elements by reflection (the presentation xmlns → the stand-in's System.Windows.* / Microsoft.Phone
    /// types; clr-namespace → the stand-in or the component's assembly), x:Name into the root's name scope, event
    /// attributes → the root's handler methods, literal values converted, attached properties (unknown ones ignored),
    /// property elements (a collection property gets its children added), content ("Children", "Items", "Content",
    /// "Buttons"), templates kept as factories, {StaticResource} (the application's; a key nobody has, such as a
    /// theme's, leaves the property unset) and {Binding}. Styles and control templates are not applied.
    /// </summary>
    internal sealed class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// A fixed list of property names takes the place of the ContentProperty attribute that
        /// Silverlight's XAML reads from each type to find where child elements go.
        /// </summary>
        private static readonly string[] ContentProperties = { "Children", "Items", "Content", "Buttons" };
        private static readonly object Missing = new object();

        private readonly object _root;
        private readonly Assembly _assembly;
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        private XamlLoader(object root, Assembly assembly)
        {
            _root = root;
            _assembly = assembly;
        }

        /// <summary>Applies the XAML embedded as "/File.xaml" (the URI's path after ";component") to the component.</summary>
        public static void Load(object component, Uri resourceLocator)
        {
            var uri = resourceLocator.OriginalString;
            var path = uri.Substring(uri.IndexOf(";component", StringComparison.Ordinal) + ";component".Length);
            var assembly = component.GetType().Assembly;
            XElement xaml;
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No XAML resource " + path);
                xaml = XElement.Load(stream);
            }
            var loader = new XamlLoader(component, assembly);
            if (component is FrameworkElement) ((FrameworkElement)component).NameScope = loader._names;
            loader.Apply(component, xaml);
        }

        private void Apply(object obj, XElement e)
        {
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration)) SetAttribute(obj, a);
            foreach (var child in e.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0) SetPropertyElement(obj, child, dot);
                else AddContent(obj, child);
            }
        }

        /// <summary>A new object; a template keeps its content to build on each LoadContent (with a name scope of its own).</summary>
        private object Create(XElement e)
        {
            var type = TypeOf(e.Name);
            if (type == null) throw new InvalidOperationException("Unknown XAML type " + e.Name);
            var obj = Activator.CreateInstance(type);
            var template = obj as FrameworkTemplate;
            var content = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains("."));
            if (template == null) Apply(obj, e);
            else if (content != null)
            {
                template.Factory = () =>
                {
                    var loader = new XamlLoader(_root, _assembly);
                    var built = loader.Create(content);
                    if (built is FrameworkElement) ((FrameworkElement)built).NameScope = loader._names;
                    return (DependencyObject)built;
                };
            }
            return obj;
        }

        private Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            if (ns == Presentation)
                return typeof(XamlLoader).Assembly.GetExportedTypes().Where(t => t.Name == name.LocalName)
                    .OrderBy(t => t.Namespace.StartsWith("System.Windows") ? 0 : 1).FirstOrDefault();
            if (!ns.StartsWith("clr-namespace:")) return null;
            var full = ns.Substring(14).Split(';')[0] + "." + name.LocalName;
            return typeof(XamlLoader).Assembly.GetType(full) ?? _assembly.GetType(full);
        }

        private void SetAttribute(object obj, XAttribute a)
        {
            var name = a.Name.LocalName;
            var dot = name.IndexOf('.');
            if (a.Name.Namespace == X)
            {
                if (name != "Name") return;   // x:Class, x:Key ...
                _names[a.Value] = obj;
                if (obj is FrameworkElement) ((FrameworkElement)obj).Name = a.Value;
            }
            else if (dot >= 0)
            {
                var owner = TypeOf((a.Name.Namespace == XNamespace.None ? a.Parent.GetDefaultNamespace() : a.Name.Namespace) + name.Substring(0, dot));
                var field = owner == null ? null : owner.GetField(name.Substring(dot + 1) + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                var dp = field == null ? null : field.GetValue(null) as DependencyProperty;
                if (dp == null || !(obj is DependencyObject)) return;   // an attached property the stand-in does not keep
                var value = Value(a.Value, dp.PropertyType);
                if (value != Missing) ((DependencyObject)obj).SetValue(dp, value);
            }
            else if (a.Name.Namespace == XNamespace.None)
            {
                var evt = obj.GetType().GetEvent(name);
                if (evt != null)
                {
                    var method = _root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?? throw new InvalidOperationException(_root.GetType() + " has no handler " + a.Value);
                    evt.AddEventHandler(obj, Delegate.CreateDelegate(evt.EventHandlerType, _root, method));
                    return;
                }
                var property = Property(obj.GetType(), name);
                if (property == null) throw new InvalidOperationException(obj.GetType() + " has no property " + name);
                var value = Value(a.Value, property.PropertyType);
                var binding = value as Binding;
                if (binding != null) ((FrameworkElement)obj).SetBinding(DependencyPropertyOf(obj.GetType(), name), binding);
                else if (value != Missing) property.SetValue(obj, value);
            }
        }

        /// <summary>"Owner.Property" child: the object's own property (a collection gets the children added), or an attached one.</summary>
        private void SetPropertyElement(object obj, XElement e, int dot)
        {
            var name = e.Name.LocalName.Substring(dot + 1);
            var first = e.Elements().FirstOrDefault();
            var property = Property(obj.GetType(), name);
            if (property == null)
            {
                var owner = TypeOf(e.Name.Namespace + e.Name.LocalName.Substring(0, dot));
                var set = owner == null ? null : owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                var get = owner == null ? null : owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
                if (set != null && first != null) set.Invoke(null, new[] { obj, Create(first) });
                else if (get != null) AddChildren(get.Invoke(null, new[] { obj }), e.Elements());
                return;
            }
            var current = property.GetValue(obj);
            if ((current is IList || current is IDictionary) && (property.GetSetMethod() == null || first == null || !property.PropertyType.IsAssignableFrom(TypeOf(first.Name))))
                AddChildren(current, e.Elements());
            else if (first != null) property.SetValue(obj, Create(first));
        }

        private void AddChildren(object collection, IEnumerable<XElement> children)
        {
            foreach (var child in children)
            {
                if (collection is IDictionary) ((IDictionary)collection)[(string)child.Attribute(X + "Key")] = Create(child);
                else ((IList)collection).Add(Create(child));
            }
        }

        /// <summary>A child element that is not a property element goes into the object's content.</summary>
        private void AddContent(object obj, XElement child)
        {
            var property = ContentProperties.Select(n => Property(obj.GetType(), n)).FirstOrDefault(p => p != null);
            if (property == null) throw new InvalidOperationException(obj.GetType() + " takes no content " + child.Name);
            var holder = property.GetValue(obj);
            if (holder is IList && property.GetSetMethod() == null) AddChildren(holder, new[] { child });
            else property.SetValue(obj, Create(child));
        }

        /// <summary>An attribute's value: a literal converted to the type, a resource, a Binding, or Missing (left unset).</summary>
        private object Value(string text, Type type)
        {
            if (!text.StartsWith("{")) return Literal(text, type);
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var args = Split(space < 0 ? "" : body.Substring(space + 1));
            switch (kind)
            {
                case "StaticResource":
                    return Resource(args[0]);
                case "Binding":
                    var binding = new Binding();
                    foreach (var arg in args)
                    {
                        var eq = arg.IndexOf('=');
                        var property = Property(typeof(Binding), eq < 0 ? "Path" : arg.Substring(0, eq).Trim());
                        var value = Value(eq < 0 ? arg : arg.Substring(eq + 1).Trim(), property.PropertyType);
                        if (value != Missing) property.SetValue(binding, value);
                    }
                    return binding;
                default:
                    // Any other markup extension, {x:Null} included, leaves the property unset
                    // here, where Silverlight's XAML would set null for {x:Null}.
                    return Missing;   // {TemplateBinding}: control templates are not applied
            }
        }

        private static List<string> Split(string text)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
                else if (text[i] == ',' && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            if (text.Trim().Length > 0) parts.Add(text.Substring(start).Trim());
            return parts;
        }

        /// <summary>From the application's resources.</summary>
        private static object Resource(string key)
        {
            object value;
            // Only the application's resources are searched, not the Resources of the element or
            // its ancestors, which Silverlight's XAML checks first.
            return Application.Current.Resources.TryGetValue(key, out value) ? value : Missing;
        }

        private static object Literal(string text, Type type)
        {
            var culture = CultureInfo.InvariantCulture;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Thickness))
            {
                // Exactly four numbers are read, where Silverlight's XAML also accepts one
                // (uniform) or two (left-right, top-bottom).
                var n = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, culture)).ToArray();
                return new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
                return text == "Auto" ? GridLength.Auto : new GridLength(1, GridUnitType.Star);   // "*"
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(PropertyPath)) return new PropertyPath(text);
            // Silverlight's XAML turns a colour name or "#AARRGGBB" into a SolidColorBrush of that
            // colour, but here every brush attribute gives the same plain Brush.
            if (type == typeof(Brush)) return new Brush();   // a colour name: nothing is rendered
            return Convert.ChangeType(text, type, culture);
        }

        /// <summary>The most derived public instance property of that name (one a subclass hides wins).</summary>
        private static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        private static DependencyProperty DependencyPropertyOf(Type type, string name)
        {
            var field = type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (field == null) throw new InvalidOperationException(type + "." + name + " is not a dependency property; it cannot be bound");
            return (DependencyProperty)field.GetValue(null);
        }
    }
}
