// Stand-in for the WP8 SDK's System.Windows.Controls (Silverlight for Windows Phone): panels, text, buttons, images, lists.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public enum Orientation { Vertical, Horizontal }
    public enum SelectionMode { Single, Multiple }

    public class TextChangedEventArgs : RoutedEventArgs { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Silverlight's constructor takes the removed items first and then the added items, and it
        /// exposes RemovedItems too; this stub keeps only the added items.
        /// </summary>
        public SelectionChangedEventArgs(IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
    }

    /// <summary>Children of a panel; each child gets the panel as its parent.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;
        internal UIElementCollection(FrameworkElement owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); _owner.Adopt(item); }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        protected object DefaultStyleKey { get; set; }

        /// <summary>
        /// Focus always reports success here, whatever the control's state; in Silverlight it
        /// returns false when the control cannot take focus.
        /// </summary>
        public bool Focus() { return true; }
    }

    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl),
            new PropertyMetadata(null, (d, e) => ((ContentControl)d).Adopt(e.NewValue)));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get; set; }

        internal override IEnumerable<DependencyObject> VisualChildren
        {
            get { var shown = Present(Content, ContentTemplate); return shown != null ? new[] { (DependencyObject)shown } : Enumerable.Empty<DependencyObject>(); }
        }
    }

    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl),
            new PropertyMetadata(null, (d, e) => ((UserControl)d).Adopt(e.NewValue)));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<DependencyObject> VisualChildren
        {
            get { return Content != null ? new[] { (DependencyObject)Content } : Enumerable.Empty<DependencyObject>(); }
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return Children; } }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);

        public static double GetLeft(UIElement element) { return (double)element.GetValue(LeftProperty); }
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox),
            new PropertyMetadata("", (d, e) => ((TextBox)d).OnTextChanged()));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public event TextChangedEventHandler TextChanged;

        private void OnTextChanged() { if (TextChanged != null) TextChanged(this, new TextChangedEventArgs()); }
    }

    public class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(""));

        public string Password { get { return (string)GetValue(PasswordProperty); } set { SetValue(PasswordProperty, value ?? ""); } }
    }

    public class Button : ButtonBase { }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    /// <summary>No scrolling: the offset is what was scrolled to.</summary>
    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
    }

    public class ItemCollection : ObservableCollection<object> { }

    /// <summary>Items (or ItemsSource, copied into Items and followed), each in its container inside the items panel.</summary>
    public class ItemsControl : Control
    {
        /// <summary>
        /// Silverlight throws InvalidOperationException when ItemsSource is set while Items is not
        /// empty, and keeps Items read-only while a source is in use. Here the source is copied
        /// into Items: Items is cleared first and then refilled.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl),
            new PropertyMetadata(null, (d, e) => ((ItemsControl)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        private readonly Dictionary<object, DependencyObject> _containers = new Dictionary<object, DependencyObject>();

        public ItemsControl()
        {
            Items = new ItemCollection();
            ItemsHost = new StackPanel();
            Adopt(ItemsHost);
            ItemContainerGenerator = new ItemContainerGenerator(this);
            Items.CollectionChanged += (s, e) => OnItemsChanged();
        }

        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        private DataTemplate _itemTemplate;

        /// <summary>Each item (not its own container) is shown through it; setting it re-prepares the containers.</summary>
        public DataTemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set
            {
                _itemTemplate = value;
                foreach (var item in _containers.Keys.ToList()) if (_containers[item] != item) PrepareContainerForItemOverride(_containers[item], item);
            }
        }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        /// <summary>The panel that holds the item containers, in item order.</summary>
        internal Panel ItemsHost { get; private set; }

        internal override IEnumerable<DependencyObject> VisualChildren { get { return new[] { ItemsHost }; } }

        internal DependencyObject ContainerOf(object item)
        {
            DependencyObject container;
            return item != null && _containers.TryGetValue(item, out container) ? container : null;
        }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentControl(); }
        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var content = element as ContentControl;
            if (content != null && content != item)
            {
                content.DataContext = item;
                content.ContentTemplate = ItemTemplate;
                content.Content = item;
            }
        }

        protected virtual void OnItemsChanged()
        {
            var old = new Dictionary<object, DependencyObject>(_containers);
            _containers.Clear();
            ItemsHost.Children.Clear();
            foreach (var item in Items)
            {
                // A null entry, or a repeat of an item already placed, gets no container here and
                // so is not shown; Silverlight gives each entry of Items its own container.
                if (item == null || _containers.ContainsKey(item)) continue;
                DependencyObject container;
                if (!old.TryGetValue(item, out container))
                {
                    container = IsItemItsOwnContainerOverride(item) ? (DependencyObject)item : GetContainerForItemOverride();
                    PrepareContainerForItemOverride(container, item);
                }
                _containers[item] = container;
                if (container is UIElement) ItemsHost.Children.Add((UIElement)container);
            }
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var oldNotify = oldValue as INotifyCollectionChanged;
            if (oldNotify != null) oldNotify.CollectionChanged -= ItemsSource_CollectionChanged;
            var newNotify = newValue as INotifyCollectionChanged;
            if (newNotify != null) newNotify.CollectionChanged += ItemsSource_CollectionChanged;
            ItemsSource_CollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Items follow the source's changes one by one (a reset refills them).</summary>
        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++) Items.Insert(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems) Items.RemoveAt(e.OldStartingIndex);
                    break;
                default:
                    Items.Clear();
                    if (ItemsSource != null) foreach (var item in ItemsSource) Items.Add(item);
                    break;
            }
        }
    }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl _owner;
        internal ItemContainerGenerator(ItemsControl owner) { _owner = owner; }

        public DependencyObject ContainerFromItem(object item) { return _owner.ContainerOf(item); }
        public DependencyObject ContainerFromIndex(int index) { return index >= 0 && index < _owner.Items.Count ? _owner.ContainerOf(_owner.Items[index]) : null; }
        public object ItemFromContainer(DependencyObject container) { return _owner.Items.FirstOrDefault(i => _owner.ContainerOf(i) == container); }
    }

    /// <summary>A ListBox holds its items panel in a ScrollViewer (its template part); selection as Selector keeps it.</summary>
    public class ListBox : Selector
    {
        public ListBox()
        {
            ScrollHost = new ScrollViewer();
            Adopt(ScrollHost);
            ScrollHost.Content = ItemsHost;
        }

        internal ScrollViewer ScrollHost { get; private set; }
        public SelectionMode SelectionMode { get; set; }

        /// <summary>The selected items, in the order they were selected: live, as the SDK's (a selection changed while
        /// they are enumerated ends the enumeration with InvalidOperationException); Clear deselects them all.</summary>
        public IList SelectedItems { get { return new SelectedItemCollection(this); } }

        private sealed class SelectedItemCollection : Collection<object>
        {
            private readonly Selector _owner;
            public SelectedItemCollection(Selector owner) : base(owner.Selection) { _owner = owner; }
            protected override void ClearItems() { _owner.Select(new List<object>(), true); }
        }

        internal override bool IsMultiple { get { return SelectionMode != SelectionMode.Single; } }
        internal override IEnumerable<DependencyObject> VisualChildren { get { return new[] { ScrollHost }; } }

        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem),
            new PropertyMetadata(false, (d, e) => ((ListBoxItem)d).OnIsSelectedChanged((bool)e.NewValue)));

        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        /// <summary>The list that holds this item container.</summary>
        internal Selector Owner;

        private void OnIsSelectedChanged(bool isSelected)
        {
            if (Owner != null) Owner.OnContainerSelected(this, isSelected);
        }
    }
}
