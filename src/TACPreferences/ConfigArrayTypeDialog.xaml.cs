/*
 * Code-behind that only loads this WPF control's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace TACPreferences
{
	public partial class ConfigArrayTypeDialog : UserControl
	{
		public ConfigArrayTypeDialog()
		{
			this.InitializeComponent();
		}
	}
}
