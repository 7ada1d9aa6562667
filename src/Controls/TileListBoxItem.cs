/*
 * A ListBoxItem whose DefaultStyleKey is its own type, so the style keyed to TileListBoxItem is
 * applied instead of the ListBoxItem style. Template handling is left to the base class.
 */
using System.Windows;
using System.Windows.Controls;

namespace WebAxsW.Controls
{
    public class TileListBoxItem : ListBoxItem
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TileListBoxItem()
        {
            this.DefaultStyleKey = typeof(TileListBoxItem);
        }

        #region オーバーライド：OnApplyTemplate
        /// <summary>
        /// スタイルを適用する直前に呼ばれます。
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        #endregion
    }
}
