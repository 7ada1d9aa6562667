using System.Windows;
using System.Windows.Controls;

namespace WebAxsW.Controls
{
    /// <summary>
    /// List box whose item containers are always SimpleListViewItem instances.
    /// </summary>
    public class SimpleListView : ListBox
    {
        public SimpleListView()
        {
            // Use this type's own default style, not the inherited ListBox style.
            this.DefaultStyleKey = typeof(SimpleListView);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        // Select which DependencyObject will be used as an item container
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SimpleListViewItem();
        }

        // Check if the item is (or should be) its own container
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Any other item gets wrapped in a new SimpleListViewItem.
            return (item is SimpleListViewItem);
        }
    }
}
