/*
 * Runs the dialog for choosing array types and downloading their library files. Construction lists
 * the remote array configuration files and labels each type with its installed state, and closing
 * with OK is blocked until at least one type is checked. Download refreshes the configuration file
 * of each checked type, collects the files those configurations list as missing, and downloads
 * them on a worker thread. Meanwhile DialogService shows progress and can cancel, and status
 * updates from the downloader feed its progress and message.
 */
namespace TACPreferences.Downloader
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using TACLibrary;
    using TACLibrary.Config;
    using TACLibrary.Downloader;
    using TACResources;
    using TACResources.ViewModels;

    public class DownloaderVM : DialogVM
    {
        /// <summary>
        /// The library folder is read once at construction and used by GetInformation; Download
        /// reads the path again.
        /// </summary>
        private readonly string _libPath;

        public List<DownloadArrayTypeVM> ArrayTypes { get; private set; }

        public DownloaderVM()
            : base("NetAffx Library Files", new System.Windows.Size(500, 550),
            new DialogWindowOptions(DialogButton.OKCancel, "Select array type(s) to download.", false, true, false, false, true, true)
			{
                OKButtonText = "Download"
			})
        {
            _libPath = ConfigService.Instance.LibraryPath;
            ArrayTypes = new List<DownloadArrayTypeVM>();
            Load();
        }

        /// <summary>
        /// Load lib info
        /// </summary>
        private void Load()
        {
            // Builds the list inside DialogService's Begin scope, which the using block disposes
            // even if a lookup throws.
            using (DialogService.Instance.Begin(false))
            {
                var configs = ConfigService.Instance.GetInstalledArrayConfigs();
                var libDownloader = new LibraryDownloader();
                var files = libDownloader.GetFileInfosByTypes("tac_array_config");

                foreach (var fi in files)
                {
                    if (fi == null || !fi.IsValid()) return;
                    var arrayType = new DownloadArrayTypeVM()
                    {
                        ArrayType = Path.GetFileNameWithoutExtension(fi.name),
                        DisplayName = Path.GetFileNameWithoutExtension(fi.name),
                        Info = fi
                    };
                    // Information is computed against the configurations that were installed at
                    // load time.
                    arrayType.Information = GetInformation(arrayType, configs);
                    ArrayTypes.Add(arrayType);
                }
            }
        }

        /// <summary>
        /// Check if array type's configuration file has been updated
        /// </summary>
        /// <param name="arrayType"></param>
        /// <returns></returns>
        private string GetInformation(DownloadArrayTypeVM arrayType, List<TACArrayConfig> currentConfigs)
        {
            // Array types match case-insensitively. A type with no installed configuration gets
            // null information.
            var config = currentConfigs.FirstOrDefault(c => c.ArrayType.Equals(arrayType.ArrayType, StringComparison.OrdinalIgnoreCase));

            if (config == null)
            {
                return null;
            }

            // Check whether the configuration file has been updated
            if (LibraryDownloader.HasUpdates(config.LastWriteTimeUtc, arrayType.Info))
            {
                return "Updates Available";
            }

            // Check if any library file is missing.
            var missingNames = LibraryDownloader.CheckForMissingFiles(config.Versions.FirstOrDefault(), null, _libPath, true);
            // Checks run in order and the first hit wins: updates, then missing files, then
            // checksum. Two missing names give "Missing: a; b", while four or more give only the
            // count, as in "Missing 4 files."
            if (missingNames != null && missingNames.Length > 0)
            {
                if (missingNames.Length > 3)
                {
                    return $"Missing {missingNames.Length} files.";
                }
                return "Missing: " + string.Join("; ", missingNames);
            }

            // The checksum comparison is case-insensitive. It is skipped when either side is
            // empty, and the type then counts as installed.
            var checksum = Utils.GetFileCheckSum(config.FilePath);
            if (!string.IsNullOrEmpty(checksum)
                && !string.IsNullOrEmpty(arrayType.Info.file_checksum)
                && !arrayType.Info.file_checksum.Equals(checksum, StringComparison.OrdinalIgnoreCase))
                return "Installed config file is different than the latest on NetAffx";
            return "Installed";
        }

        public override void OnWindowClosing(CancelEventArgs e)
        {
            // Only an OK result needs a selection; a Cancel result closes without this check.
            if (DialogResult == true)
            {
                // Check if any array type is checked
                if (!ArrayTypes.Any(a => a.IsChecked))
                {
                    e.Cancel = true;
                    DialogService.Instance.ShowMessage("No array type selected to download.");
                }
            }
            base.OnWindowClosing(e);
        }

        public async void Download()
        {
            // Takes a snapshot of the checked types. Returning on an empty list leaves the dialog
            // state untouched.
            var arrayTypes = ArrayTypes.Where(a => a.IsChecked).ToList();
            
            if (arrayTypes.Count == 0) return;

            var libPath = ConfigService.Instance.LibraryPath;
            var cancellationSource = new CancellationTokenSource();

            // Bridges DialogService's cancel request to the token given to the downloader. The
            // handler is removed in the finally block before the source is disposed.
            Action dialogServiceCancellingChanged = () =>
            {
                cancellationSource.Cancel();
            };

            DialogService.Instance.IsCancellingChanged += dialogServiceCancellingChanged;

            DialogService.Instance.Message = "Retrieving Library File(s) Information";

            DialogService.Instance.BeginProcess();

            try
            {
                // Download configuration files
                foreach (var arrayType in arrayTypes)
                {
                    // Download or update array optional configuration file
                    LibraryDownloader.DownloadOrUpdateConfigurationFile(arrayType.ArrayType);
                }

                // Keys are lower-cased file names, so a file listed as missing by two array types,
                // even with different casing, is downloaded once and the first type's entry is
                // kept.
                var files = new Dictionary<string, LibraryInfoJSON>();

                // Determine the files to be downloaded.
                var downloader = new LibraryDownloader();
                foreach (var arrayType in arrayTypes)
                {
                    // Configurations are read again after the configuration refresh above, and
                    // types with no configuration are skipped.
                    var config = ConfigService.Instance.GetArrayConfig(arrayType.ArrayType, false);

                    if (config != null)
                    {
                        // Get the missing file paths
                        var missingNames = LibraryDownloader.CheckForMissingFiles(config.Versions.FirstOrDefault(), null, libPath, true);
                        if (missingNames != null)
                        {
                            foreach (var file in downloader.GetFileInfosByNames(config.ArrayType, missingNames))
                            {
                                var key = file.name.ToLower();
                                if (!files.ContainsKey(key))
                                {
                                    files.Add(key, file);
                                }
                            }
                        }
                    }
                }

                // Cancelling is offered only from here on; the configuration refresh and the file
                // lookup above run with no way to cancel.
                DialogService.Instance.IsCancellable = true;

                DialogService.Instance.Progress = 0;
                DialogService.Instance.ShowProgress = true;

                // A new downloader is created with the token so that cancellation reaches the
                // transfer. The event is detached afterwards even if the download throws.
                downloader = new LibraryDownloader(cancellationSource.Token);
                downloader.StatusChanged += Downloader_StatusChanged;
                try
                {
                    await DownloadAsync(downloader, files.Values.ToArray());
                }
                finally
                {
                    downloader.StatusChanged -= Downloader_StatusChanged;
                }
            }
            catch (Exception exc)
            {
                // An exception raised while DialogService is cancelling is reported as a
                // cancellation rather than an error.
                if (DialogService.Instance.IsCancelling)
                {
                    DialogService.Instance.ShowMessage("Download Cancelled");
                }
                else
                {
                    // Show error message
                    DialogService.Instance.ShowException(exc, "Download Failed", "Download Failed. Please try again. \n\n" + exc.Message);
                }
            }
            finally
            {
                // Resets every DialogService setting this method changed, so the next operation
                // starts with no message, hidden progress at 0 and no pending cancel.
                DialogService.Instance.IsCancellable = false;
                DialogService.Instance.IsCancellingChanged -= dialogServiceCancellingChanged;
                DialogService.Instance.Message = null;
                DialogService.Instance.EndProcess();
                DialogService.Instance.ShowProgress = false;
                DialogService.Instance.Progress = 0;
                DialogService.Instance.IsCancelling = false;
                cancellationSource.Dispose();
            }
        }

        /// <summary>
        /// Runs the blocking download on a thread-pool thread so the awaiting caller's thread stays
        /// responsive; exceptions surface at the await.
        /// </summary>
        private Task DownloadAsync(LibraryDownloader downloader, LibraryInfoJSON[] missingFiles)
        {
            return Task.Run(() =>
            {
                downloader.Download(missingFiles);
            });
        }

        /// <summary>
        /// Download status progress
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Downloader_StatusChanged(object sender, LibraryDownloadStatus e)
        {
            // The speed line is added only when the total size is known; a TotalBytes of 0 shows
            // just the status message.
            DialogService.Instance.Progress = e.OverallProgress;
            DialogService.Instance.Message = (e.TotalBytes > 0
                ? $"{e.StatusMessage}\n{e.DownloadSpeedString} (MB/s)"
                : e.StatusMessage);
        }

        protected override FrameworkElement CreateNewView()
        {
            return new DownloaderView();
        }
    }
}
