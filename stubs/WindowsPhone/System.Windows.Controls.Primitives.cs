// Stand-in for the WP8 SDK's System.Windows.Controls.Primitives (Silverlight for Windows Phone): ButtonBase, Selector.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>For the host: a tap on the button (nothing happens while it is disabled).</summary>
        public void RaiseClick()
        {
            // Silverlight's ButtonBase has no such public method and raises Click from pointer or
            // key input; in this stub Click fires only through this call.
            if (IsEnabled && Click != null) Click(this, new RoutedEventArgs());
        }
    }

    /// <summary>
    /// Keeps the selection (SelectedIndex, SelectedItem, each container's IsSelected) in step and raises
    /// SelectionChanged with the added items when it changes.
    /// </summary>
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector),
            new PropertyMetadata(-1, (d, e) => ((Selector)d).OnSelectedIndexChanged((int)e.NewValue)));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), null);

        private bool _syncing;

        /// <summary>The selected items, in the order they were selected.</summary>
        internal readonly List<object> Selection = new List<object>();

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;

        internal virtual bool IsMultiple { get { return false; } }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = element as ListBoxItem;
            if (container != null) container.Owner = this;
        }

        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (_syncing) return;
            Select(Selection.Where(Items.Contains).ToList(), true);
        }

        internal void OnContainerSelected(ListBoxItem container, bool isSelected)
        {
            if (_syncing) return;
            var item = ItemContainerGenerator.ItemFromContainer(container) ?? container;
            var selection = IsMultiple ? Selection.Where(i => i != item).ToList() : new List<object>();
            if (isSelected) selection.Add(item);
            Select(selection, true);
        }

        private void OnSelectedIndexChanged(int index)
        {
            if (!_syncing) Select(index >= 0 && index < Items.Count ? new List<object> { Items[index] } : new List<object>(), true);
        }

        /// <summary>Makes the selection the given items; the properties follow, then SelectionChanged is raised.</summary>
        internal void Select(List<object> selection, bool raise)
        {
            var removed = Selection.Except(selection).ToList();
            var added = selection.Except(Selection).ToList();
            Selection.Clear();
            Selection.AddRange(selection);
            _syncing = true;
            try
            {
                SelectedItem = Selection.FirstOrDefault();
                SelectedIndex = Selection.Count == 0 ? -1 : Items.IndexOf(Selection[0]);
                foreach (var item in Items)
                {
                    var container = ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                    if (container != null) container.IsSelected = Selection.Contains(item);
                }
            }
            finally
            {
                _syncing = false;
            }
            // The event here carries only the added items; Silverlight's Selector also passes the
            // removed ones.
            if (raise && (removed.Count > 0 || added.Count > 0) && SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(added));
        }
    }
}
