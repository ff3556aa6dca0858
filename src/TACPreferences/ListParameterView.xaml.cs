/*
 * Code-behind that does nothing beyond loading this user control's XAML.
 */
using System.Windows.Controls;

namespace TACPreferences
{
	public partial class ListParameterView : UserControl
	{
		public ListParameterView()
		{
			this.InitializeComponent();
		}
	}
}
