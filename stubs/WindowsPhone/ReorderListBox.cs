// Stand-in for ReorderListBox (the third-party reorderable ListBox for Windows Phone, namespace ReorderListBox) that MainPage's NasList uses.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ReorderListBox
{
    public class ReorderListBox : ListBox
    {
        public static readonly DependencyProperty IsReorderEnabledProperty = DependencyProperty.Register("IsReorderEnabled", typeof(bool), typeof(ReorderListBox), null);

        public bool IsReorderEnabled { get { return (bool)GetValue(IsReorderEnabledProperty); } set { SetValue(IsReorderEnabledProperty, value); } }

        protected override DependencyObject GetContainerForItemOverride() { return new ReorderListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ReorderListBoxItem; }

        /// <summary>For the host: an item dragged by its handle from one place to another, moved in the ItemsSource list.</summary>
        public void RaiseDragReorder(int fromIndex, int toIndex)
        {
            var list = ItemsSource as IList;
            if (!IsReorderEnabled || list == null) return;
            var item = list[fromIndex];
            list.RemoveAt(fromIndex);
            list.Insert(toIndex, item);
        }
    }

    public class ReorderListBoxItem : ListBoxItem { }
}
