/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace TACPreferences
{
	public partial class StringParameterView : UserControl
	{
		public StringParameterView()
		{
			this.InitializeComponent();
		}
	}
}
