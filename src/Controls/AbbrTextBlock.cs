/*
 * Shows a string shortened in the middle with "..." so that it fits the available size.
 * MeasureOverride puts the Text value into an inner TextBlock held as Content and measures it
 * through the base ContentControl. While the text overflows, it calls AbbrText to trim one
 * character from one side of the midpoint and measures again. Changes to Text or TextWrapping
 * invalidate measure so this runs again, and TextWrapping is also copied to the inner TextBlock.
 */
using System.Windows;
using System.Windows.Controls;

namespace WebAxsW.Controls
{
    public class AbbrTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text", typeof(string), typeof(AbbrTextBlock),
                new PropertyMetadata(null, OnTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register(
                "TextWrapping", typeof(TextWrapping), typeof(AbbrTextBlock),
                new PropertyMetadata(TextWrapping.NoWrap, OnTextWrappingChanged));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Inner block that is both the displayed content and the measuring surface; its Text is
        /// overwritten on every measure pass.
        /// </summary>
        private TextBlock _textBlock;

        public AbbrTextBlock()
        {
            _textBlock = new TextBlock();
            this.Content = _textBlock;
        }

        static private void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((AbbrTextBlock)obj).OnTextChanged(e);
        }

        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        static private void OnTextWrappingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((AbbrTextBlock)obj).OnTextWrappingChanged(e);
        }

        protected virtual void OnTextWrappingChanged(DependencyPropertyChangedEventArgs e)
        {
            // Copy the wrapping mode so the inner TextBlock breaks lines the same way the fitting
            // loop assumes.
            _textBlock.TextWrapping = (TextWrapping)e.NewValue;
            this.InvalidateMeasure();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Only Wrap counts as multi-line; any other value is measured as one line and fitted
            // by width.
            var isMultiLine = (TextWrapping == TextWrapping.Wrap);

            // 測定可能なサイズ (制約)
            var measureBounds = availableSize;
            // Leave the axis being fitted unconstrained so the measured size shows the whole
            // overflow instead of a clipped value.
            if (isMultiLine)
            {
                measureBounds = new Size(measureBounds.Width, double.PositiveInfinity);
            }
            else
            {
                measureBounds = new Size(double.PositiveInfinity, measureBounds.Height);
            }

            // 短縮対象テキスト
            var fullText = this.Text ?? "";
            _textBlock.Text = fullText; // 影武者に一旦登録
            var textSize = base.MeasureOverride(measureBounds);

            // 切り詰め開始
            // - 途中で切る (両端から徐々に削る)
            var halfCharIndex = fullText.Length / 2;
            var leftText = fullText.Substring(0, halfCharIndex);
            var rightText = fullText.Substring(halfCharIndex);
            for (;/* ...==== Start of infinity loop */;)
            {
                // 終了判定
                if (isMultiLine)
                {
                    if (textSize.Height <= availableSize.Height)
                    {
                        break;
                    }
                }
                else
                {
                    if (textSize.Width <= availableSize.Width)
                    {
                        break;
                    }
                }

                // 無限ループ脱出判定
                var oldLeftLength = leftText.Length;
                var oldRightLength = rightText.Length;
                // For "abcdef" the pieces go abc/def, abc/ef, ab/ef, ab/f, a/f; after that nothing
                // more can be trimmed, so the shortest result is "a...f", and empty text stops
                // here at once.
                AbbrText(ref leftText, ref rightText);
                // Stop when AbbrText changed nothing, leaving the last text in place even if it
                // still overflows.
                if ((leftText.Length == oldLeftLength)
                    && (rightText.Length == oldRightLength))
                {
                    break;
                }

                _textBlock.Text = leftText + "..." + rightText; // NOTE: Ellipsis は有効にしないこと
                textSize = base.MeasureOverride(measureBounds); // 再測定
            }/* ...==== End of infinity loop */

            // Measure once more against the real constraint so the returned size respects
            // availableSize.
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// 文字列を短くする
        /// </summary>
        protected virtual void AbbrText(ref string leftText, ref string rightText)
        {
            // Trim the longer side, and the right side on ties, so the two pieces stay within one
            // character of each other.
            if (leftText.Length > rightText.Length)
            {
                leftText = leftText.Substring(0, leftText.Length - 1);
            }
            else
            {
                // The right side never drops below one character, which is what eventually makes
                // AbbrText a no-op and ends the caller's loop.
                if (rightText.Length > 1)
                {
                    rightText = rightText.Substring(1);
                }
            }
        }
    }
}
