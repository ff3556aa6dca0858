/*
 * Code-behind for a WPF user control whose constructor just loads its markup.
 */
using System.Windows.Controls;

namespace TACPreferences.Downloader
{
	public partial class DownloaderView : UserControl
	{
		public DownloaderView()
		{
			this.InitializeComponent();
		}
	}
}
