using System.Windows;
using System.Windows.Controls;

namespace WebAxsW.Controls
{
    public class TileListBox : ListBox
    {
        public TileListBox()
        {
            // Points the default style key at this type so the theme style for TileListBox is used
            // instead of the inherited ListBox style.
            this.DefaultStyleKey = typeof(WebAxsW.Controls.TileListBox);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an app. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Each generated item container is a TileListBoxItem, so the item style and template
        /// target that type.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WebAxsW.Controls.TileListBoxItem();
        }

        /// <summary>
        /// Must stay in step with GetContainerForItemOverride: an item that already is a
        /// TileListBoxItem is used directly instead of being wrapped.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is WebAxsW.Controls.TileListBoxItem);
        }
    }
}
