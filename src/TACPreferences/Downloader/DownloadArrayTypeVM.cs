/*
 * Holds one downloadable array type in the selection list. Only IsChecked raises change
 * notification, through SetField; the other properties are plain and are filled by
 * DownloaderVM.Load.
 */
namespace TACPreferences.Downloader
{
    using System.Windows;
    using TACLibrary;
    using TACLibrary.Config;
    using TACLibrary.Downloader;
	using TACResources.ViewModels;
    
    public class DownloadArrayTypeVM:BaseVM
    {
        bool _isChecked = false;

        public string DisplayName { get; set; }

        public string ArrayType { get; set; }

        public LibraryInfoJSON Info { get; set; }

        public string Information { get; set; }

        public bool IsChecked {
            get { return _isChecked; }
            set { SetField(ref _isChecked, value); }
        }
    }
}
