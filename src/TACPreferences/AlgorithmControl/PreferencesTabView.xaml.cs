/*
 * Keeps the tab's password boxes in step with a PreferencesTabVM data context, because a
 * PasswordBox's Password cannot be data bound. The proxy password box is filled from the view
 * model when it loads and copied back on each key release. The second password travels both ways:
 * the view model's value reaches the box through a one-way bound dependency property and its
 * change callback, and user edits go back through the PasswordChanged handler.
 */
namespace TACPreferences
{
    using System.Windows.Controls;

    public partial class PreferencesTabView : UserControl
    {
        public static readonly System.Windows.DependencyProperty NetAffxPasswordProperty =
            System.Windows.DependencyProperty.Register("NetAffxPassword", typeof(string), typeof(PreferencesTabView), new System.Windows.PropertyMetadata(OnNetAffxPasswordChanged));

        public PreferencesTabView()
        {
            InitializeComponent();

            // Binding to the DataContext's NetAffxPassword lets view model changes made after load
            // reach the box through OnNetAffxPasswordChanged.
            SetBinding(PreferencesTabView.NetAffxPasswordProperty, new System.Windows.Data.Binding("NetAffxPassword") { Mode = System.Windows.Data.BindingMode.OneWay });
        }

        /// <summary>
        /// Tracking the proxy password box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var vm = DataContext as PreferencesTabVM;
            if (vm != null && _passwordBox != null)
            {
                vm.ProxyPassword = _passwordBox.Password;
            }
        }

        /// <summary>
        /// Fill in proxy password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasswordBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var vm = DataContext as PreferencesTabVM;

            if (vm != null && _passwordBox != null)
            {
                _passwordBox.Password = vm.ProxyPassword;
            }

        }

        public string NetAffxPassword
        {
            get { return (string)GetValue(NetAffxPasswordProperty); }
            set { SetValue(NetAffxPasswordProperty, value); }
        }

        /// <summary>
        /// Writes only when the text differs, so a value that has just come from the box through
        /// NetAffx_PasswordChanged is not set on the box again.
        /// </summary>
        private static void OnNetAffxPasswordChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var view = d as PreferencesTabView;
            if (view != null && view._netAffxPasswordBox != null)
            {
                string newValue = e.NewValue as string;
                if (view._netAffxPasswordBox.Password != newValue)
                {
                    view._netAffxPasswordBox.Password = newValue;
                }
            }
        }

        /// <summary>
        /// Fill in netAffx password
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetAffxPassword_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            var vm = DataContext as PreferencesTabVM;
            if (vm != null && passwordBox != null)
            {
                passwordBox.Password = vm.NetAffxPassword;
            }
        }

        /// <summary>
        /// Pushes every edit of the box into the view model. If the view model raises a change, the
        /// value returns through the binding and stops at the equality check in
        /// OnNetAffxPasswordChanged.
        /// </summary>
        private void NetAffx_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            var vm = DataContext as PreferencesTabVM;
            if (vm != null && passwordBox != null)
            {
                vm.NetAffxPassword = passwordBox.Password;
            }
        }
    }
}
