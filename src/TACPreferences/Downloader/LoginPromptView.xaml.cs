namespace TACPreferences.Downloader
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LoginPromptView.xaml
    /// </summary>
    public partial class LoginPromptView : UserControl
    {
        public LoginPromptView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Password for password box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so the view model's password is copied in once
            // the box loads.
            var passwordBox = sender as PasswordBox;
            var vm = DataContext as LoginPromptVM;
            if (passwordBox == null || vm == null)
            {
                return;
            }
            passwordBox.Password = vm.Password;
        }

        /// <summary>
        /// Handle password changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Copies every edit back to the view model. This also fires when Loaded sets the text,
            // writing the same value back.
            var passwordBox = sender as PasswordBox;
            var vm = DataContext as LoginPromptVM;
            if (passwordBox == null || vm == null)
            {
                return;
            }
            vm.Password = passwordBox.Password;
        }
    }
}
