/*
 * Red text block that shows the Error property of its data context and is collapsed unless that
 * context's HasError is true; both come through bindings by property name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace TACResources
{
	public class ErrorTextBlock : TextBlock
	{
		public ErrorTextBlock()
		{
			this.Foreground = Brushes.Red;
			this.Margin = new Thickness(5, 0, 0, 0);
			this.SetBinding(TextBlock.TextProperty, "Error");
			this.SetBinding(UIElement.VisibilityProperty, new Binding("HasError") { Converter = new BooleanToVisibilityConverter() });
		}
	}
}
