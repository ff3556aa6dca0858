/*
 * Runs the account dialog. It loads the stored user name and the decrypted password at
 * construction, refuses an OK close while either is empty, and Save writes the name and the
 * encrypted password back. Closing the dialog persists nothing by itself; only Save does.
 */
namespace TACPreferences.Downloader
{
    using System.Windows;
    using System.Windows.Input;
    using TACLibrary;
    using TACLibrary.Config;
    using TACResources;
    using TACResources.ViewModels;

    public class LoginPromptVM : DialogVM
    {
        private string _userName;

        /// <summary>
        /// Gets or sets the NetAffx UserName
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { SetField(ref _userName, value); }
        }

        private string _password;

        /// <summary>
        /// Gets or sets the NetAffx password
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { this.SetField(ref _password, value); }
        }

        public ICommand RegisterCommand { get; private set; }

        public LoginPromptVM()
            : base("NetAffx Account Information", null, new DialogWindowOptions(DialogButton.OKCancel, null, false, true, false, true, true, true))
        {
            UserName = ConfigService.Instance.GetConfigValue("NetAffxUser", "NetAffx");
            // The password is kept encrypted in configuration and decrypted here, the counterpart
            // of Utils.Encrypt in Save.
            Password = Utils.Decrypt(ConfigService.Instance.GetConfigValue("NetAffxPassword", "NetAffx"));
            RegisterCommand = new GenericCommand(OnRegister);
        }

        private void OnRegister()
        {
            // Opens the account registration page with the system's default handler for web
            // addresses.
            System.Diagnostics.Process.Start("https://www.vendor-store.example/estore/user/termsOfUse.jsp");
        }

        /// <summary>
        /// Save UserName and Password
        /// </summary>
        public void Save()
        {
            ConfigService.Instance.SetConfigValue("NetAffxUser", UserName, "NetAffx");
            ConfigService.Instance.SetConfigValue("NetAffxPassword", Utils.Encrypt(Password), "NetAffx");
        }

        public override void OnWindowClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult == true)
            {
                // Blocks the OK close when either field is null or empty; whitespace-only values
                // pass this check.
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                {
                    e.Cancel = true;
                    DialogService.Instance.ShowMessage("NetAffx email and password cannot be blank.");
                }
            }
            base.OnWindowClosing(e);
        }

        protected override FrameworkElement CreateNewView()
        {
            return new LoginPromptView();
        }
    }
}
