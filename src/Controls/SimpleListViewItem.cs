/*
 * Serves as the container SimpleListView creates for each item, with its default style looked up
 * under this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WebAxsW.Controls
{
    public class SimpleListViewItem : ListBoxItem
    {
        public SimpleListViewItem()
        {
            this.DefaultStyleKey = typeof(SimpleListViewItem);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
