/*
 * Backs the preferences tab. Each time the tab becomes active it reloads the library folder, proxy
 * settings, download login and installed array types from ConfigService, and every public setter
 * writes its change straight back to ConfigService, so there is no separate save step. Passwords
 * pass through Utils.Encrypt when stored and Utils.Decrypt when read. Commands let the user pick a
 * new library folder, which reloads everything; download library files, which refreshes the array
 * list afterwards; and open ConfigArrayTypeDialogVM for one installed array type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using TACLibrary;
using TACLibrary.Config;
using TACResources;
using TACResources.ViewModels;
using TACPreferences.Downloader;

namespace TACPreferences
{
	public class PreferencesTabVM : TabVM
	{
		/// <summary>
		/// One command instance is shared by every InstalledArrayType row; the row itself arrives
		/// as the command parameter.
		/// </summary>
		private readonly GenericCommand<InstalledArrayType> _configCommand;
		private string _libraryPath;
		private bool _proxyEnabled;
		private string _proxyAddress;
		private string _proxyPort;
		private string _proxyUser;
		private string _proxyPassword;
		private string _netAffxUser;
		private string _netAffxPassword;
		private bool _netAffxAutoDownload;
		private bool _isDownloading;

		public ICommand SelectLibraryFolderCommand { get; private set; }
		public ICommand DownloadLibraryFilesCommand { get; private set; }

		public List<InstalledArrayType> InstalledArrayTypes
		{
			get { return _installedArrayTypes; }
			private set
			{
				_installedArrayTypes = value;
				OnPropertyChanged("InstalledArrayTypes");
			}
		}
		/// <summary>
		/// Starts as an empty list, so the list is never null before the first activation.
		/// </summary>
		private List<InstalledArrayType> _installedArrayTypes = new List<InstalledArrayType>(0);

		public PreferencesTabVM()
			: base("Preferences")
		{
			this.SelectLibraryFolderCommand = new GenericCommand(this.SelectLibraryFolder);
			this.DownloadLibraryFilesCommand = new GenericCommand(this.DownloadLibraryFiles);
			this._configCommand = new GenericCommand<InstalledArrayType>(this.ConfigArrayType);
		}

		private void ConfigArrayType(InstalledArrayType arrayType)
		{
			// Guards against the command being fired with no row.
			if (arrayType == null)
				return;
			try
			{
				// The dialog is disposed after closing, and the user file is written only on Save;
				// load or save failures are shown in an error dialog instead of propagating.
				using (var vm = new ConfigArrayTypeDialogVM(ConfigService.Instance.GetArrayConfig(arrayType.ArrayType, true), null, null))
				{
					if (vm.ShowDialog() == true)
					{
						vm.Save();
					}
				}
			}
			catch (System.Exception ex)
			{
				DialogService.Instance.ShowException(ex, "Configure Array Type Settings", ex.Message);
			}
		}

		protected override void OnIsActiveChanged()
		{
			// Reloading on each activation discards nothing, since every edit was already written
			// through its setter.
			if (this.IsActive)
			{
				this.Initialize();
			}
			base.OnIsActiveChanged();
		}

		private void LoadInstalledArrayTypes()
		{
			var allConfigs = ConfigService.Instance.GetInstalledArrayConfigs();
			// Each config becomes a row, and the whole list is replaced so one notification
			// refreshes the view.
			var configVMs = new List<InstalledArrayType>(allConfigs.Count);
			foreach (var config in allConfigs)
			{
				configVMs.Add(new InstalledArrayType(config, this._configCommand));
			}
			this.InstalledArrayTypes = configVMs;
		}

		private void Initialize()
		{
			// Fields are assigned directly instead of through the setters, so loading does not
			// write the same values back to ConfigService; the notifications below then refresh
			// the view.
			_libraryPath = ConfigService.Instance.LibraryPath;
			_proxyEnabled = ConfigService.Instance.GetConfigValueBool("ProxyEnable", "Proxy", false);
			_proxyAddress = ConfigService.Instance.GetConfigValue("ProxyAddress", "Proxy");
			_proxyPort = ConfigService.Instance.GetConfigValue("ProxyPort", "Proxy");
			_proxyUser = ConfigService.Instance.GetConfigValue("ProxyUser", "Proxy");
			_proxyPassword = Utils.Decrypt(ConfigService.Instance.GetConfigValue("ProxyPassword", "Proxy"));
			_netAffxAutoDownload = ConfigService.Instance.GetConfigValueBool("NetAffxAutomaticDownload", "NetAffx", false);
			this.OnPropertyChanged("LibraryPath",
				"ProxyEnabled",
				"ProxyAddress",
				"ProxyPort",
				"ProxyUser",
				"ProxyPassword",
				"NetAffxAutoDownload");
			this.LoadNetAffxLogin();
			this.LoadInstalledArrayTypes();
		}

		private void LoadNetAffxLogin()
		{
			_netAffxUser = ConfigService.Instance.GetConfigValue("NetAffxUser", "NetAffx");
			_netAffxPassword = Utils.Decrypt(ConfigService.Instance.GetConfigValue("NetAffxPassword", "NetAffx"));
			this.OnPropertyChanged("NetAffxUser", "NetAffxPassword");
		}

		private void DownloadLibraryFiles()
		{
			try
			{
				// A missing stored user name or password triggers the login prompt; cancelling it
				// returns, though the finally block still runs.
				if (string.IsNullOrEmpty(ConfigService.Instance.GetConfigValue("NetAffxUser", "NetAffx"))
					|| string.IsNullOrEmpty(ConfigService.Instance.GetConfigValue("NetAffxPassword", "NetAffx")))
				{
					using (var loginPromptVM = new LoginPromptVM())
					{
						if (loginPromptVM.ShowDialog() != true)
							return;
						loginPromptVM.Save();
						// Reloads the fields so the tab shows the login just saved.
						this.LoadNetAffxLogin();
					}
				}
				using (var vm = new DownloaderVM())
				{
					if (vm.ShowDialog() == true)
					{
						this.IsDownloading = true;
						// Download runs within this call, and IsDownloading is true only while it
						// does.
						vm.Download();
					}
				}
			}
			catch (System.Exception ex)
			{
				DialogService.Instance.ShowException(ex, "Download Failed", ex.Message);
			}
			finally
			{
				// Runs on every exit, including cancel and failure, so the flag is cleared and the
				// array list reflects whatever is now installed.
				this.IsDownloading = false;
				this.LoadInstalledArrayTypes();
			}
		}

		public string LibraryPath
		{
			get { return this._libraryPath; }
			// Private: only SelectLibraryFolder changes the folder, after checking the path.
			private set
			{
				if (this._libraryPath == value)
					return;
				this._libraryPath = value;
				ConfigService.Instance.LibraryPath = value;
				this.OnPropertyChanged("LibraryPath");
			}
		}

		public bool ProxyEnabled
		{
			get { return this._proxyEnabled; }
			set
			{
				if (this._proxyEnabled == value)
					return;
				this._proxyEnabled = value;
				ConfigService.Instance.SetConfigValue("ProxyEnable", value, "Proxy");
				this.OnPropertyChanged("ProxyEnabled");
			}
		}

		public string ProxyAddress
		{
			get { return this._proxyAddress; }
			set
			{
				if (this._proxyAddress == value)
					return;
				this._proxyAddress = value;
				ConfigService.Instance.SetConfigValue("ProxyAddress", value, "Proxy");
				this.OnPropertyChanged("ProxyAddress");
			}
		}

		public string ProxyPort
		{
			get { return this._proxyPort; }
			set
			{
				if (this._proxyPort == value)
					return;
				this._proxyPort = value;
				ConfigService.Instance.SetConfigValue("ProxyPort", value, "Proxy");
				this.OnPropertyChanged("ProxyPort");
			}
		}

		public string ProxyUser
		{
			get { return this._proxyUser; }
			set
			{
				if (this._proxyUser == value)
					return;
				this._proxyUser = value;
				ConfigService.Instance.SetConfigValue("ProxyUser", value, "Proxy");
				this.OnPropertyChanged("ProxyUser");
			}
		}

		public string ProxyPassword
		{
			get { return this._proxyPassword; }
			set
			{
				if (this._proxyPassword == value)
					return;
				this._proxyPassword = value;
				// Stored through Utils.Encrypt; Initialize reads it back through Utils.Decrypt.
				ConfigService.Instance.SetConfigValue("ProxyPassword", Utils.Encrypt(value), "Proxy");
				this.OnPropertyChanged("ProxyPassword");
			}
		}

		public string NetAffxUser
		{
			get { return this._netAffxUser; }
			set
			{
				if (this._netAffxUser == value)
					return;
				this._netAffxUser = value;
				ConfigService.Instance.SetConfigValue("NetAffxUser", value, "NetAffx");
				this.OnPropertyChanged("NetAffxUser");
			}
		}

		public string NetAffxPassword
		{
			get { return this._netAffxPassword; }
			set
			{
				if (this._netAffxPassword == value)
					return;
				this._netAffxPassword = value;
				// Stored encrypted like ProxyPassword and decrypted when the login is reloaded.
				ConfigService.Instance.SetConfigValue("NetAffxPassword", Utils.Encrypt(value), "NetAffx");
				this.OnPropertyChanged("NetAffxPassword");
			}
		}

		public bool NetAffxAutoDownload
		{
			get { return this._netAffxAutoDownload; }
			set
			{
				if (this._netAffxAutoDownload == value)
					return;
				this._netAffxAutoDownload = value;
				ConfigService.Instance.SetConfigValue("NetAffxAutomaticDownload", this._netAffxAutoDownload, "NetAffx");
				this.OnPropertyChanged("NetAffxAutoDownload");
			}
		}

		private void SelectLibraryFolder()
		{
			string folder;
			string folderPath = null;
			// The current folder seeds the picker only if it is set and exists.
			if (!string.IsNullOrWhiteSpace(this.LibraryPath) && System.IO.Directory.Exists(this.LibraryPath))
			{
				folderPath = this.LibraryPath;
			}
			if (DialogService.Instance.ShowSelectFolderDialog("Select Library Folder", out folder, folderPath))
			{
				char illegal;
				// Paths containing a character that IsASCIIString rejects are refused, and the
				// message names the character it reports.
				if (!Utils.IsASCIIString(folder, out illegal))
				{
					DialogService.Instance.ShowMessage(string.Format("Cannot set library folder to \"{0}\", because the path contains illegal character '{1}'.", folder, illegal));
					return;
				}
				this.LibraryPath = folder;
				// Initialize reloads every setting and the installed array list after the folder
				// change.
				this.Initialize();
			}
		}

		#region TabVM

		protected override FrameworkElement CreateNewView()
		{
			return new PreferencesTabView();
		}

		#endregion

		public bool IsDownloading
		{
			get { return this._isDownloading; }
			// Set only by DownloadLibraryFiles, through SetField.
			private set { this.SetField(ref this._isDownloading, value); }
		}

		protected override void OnDispose()
		{
			base.OnDispose();
		}
	}
}
