/*
 * Main window holding one tab whose header and view come from a preferences tab view model; the
 * tab is activated once added and disposed when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TACPreferences;
using TACResources;

namespace TAC
{
	public partial class MainWindow : Window
	{
		private readonly PreferencesTabVM _preferences = new PreferencesTabVM();

		public MainWindow()
		{
			this.InitializeComponent();
			this._tabs.Items.Add(new TabItem() { Header = this._preferences.Header, Content = this._preferences.View });
			this._preferences.IsActive = true;
		}

		/// <summary>
		/// Only sets the shared cancel flag; any stopping happens in code that reads IsCancelling
		/// or handles IsCancellingChanged.
		/// </summary>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogService.Instance.IsCancelling = true;
		}

		protected override void OnClosed(EventArgs e)
		{
			this._preferences.Dispose();
			base.OnClosed(e);
		}
	}
}
