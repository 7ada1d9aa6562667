/*
 * Pushes a TextBox's text into its binding source on every text change, instead of waiting for the
 * binding's own update trigger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Data;

namespace WebAxsW.Components
{
	public class TextChangedBehavior : Behavior<TextBox>
	{
		protected override void OnAttached()
		{
			AssociatedObject.TextChanged += AssociatedObject_TextChanged;
			base.OnAttached();
		}

		protected override void OnDetaching()
		{
			AssociatedObject.TextChanged -= AssociatedObject_TextChanged;
			base.OnDetaching();
		}

		private void AssociatedObject_TextChanged( object sender, TextChangedEventArgs e )
		{
			// A TextBox with no binding on Text returns null here, and the handler then does
			// nothing.
			BindingExpression expression = AssociatedObject.GetBindingExpression( TextBox.TextProperty );
			if ( expression != null )
			{
				expression.UpdateSource();
			}
		}
	}
}
