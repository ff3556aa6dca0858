/*
 * Base for modal dialog view models. ShowDialog builds a window in code with this object as data
 * context and a title bound to Title. OK and optional Cancel buttons sit at the bottom, an
 * optional message at the top, and the subclass's view from CreateNewView fills the rest. The call
 * then blocks until the window closes. The buttons record DialogResult and close the window,
 * subclasses can veto closing through OnWindowClosing, and Dispose closes a window that is still
 * showing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TACResources.ViewModels
{
	public abstract class DialogVM : BaseVM, IDisposable
	{
		private readonly Size? _size;
		private readonly DialogWindowOptions _options;
		private string _title;
		private Window _window;

		public bool? DialogResult { get; private set; }

		public string Title
		{
			get { return this._title; }
			set { this.SetField(ref this._title, value); }
		}

		public DialogVM(string title, Size? size, DialogWindowOptions options)
		{
			this._title = title;
			this._size = size;
			this._options = options;
		}

		public bool? ShowDialog()
		{
			var window = new Window()
			{
				DataContext = this,
				Topmost = this._options.Topmost,
				ResizeMode = this._options.Resizable ? ResizeMode.CanResize : ResizeMode.NoResize,
				ShowInTaskbar = this._options.ShowInTaskbar,
				SizeToContent = this._options.SizeToContent ? SizeToContent.WidthAndHeight : SizeToContent.Manual,
				WindowStartupLocation = this._options.CenterOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
			};
			// Bound rather than copied, so later changes to Title update the open window.
			window.SetBinding(Window.TitleProperty, "Title");
			// Without a size, width and height stay unset and the window's defaults or
			// SizeToContent decide them.
			if (this._size != null)
			{
				window.Width = this._size.Value.Width;
				window.Height = this._size.Value.Height;
			}
			// The owner is the application's main window when a WPF application is running, which
			// CenterOwner then centres on.
			if (Application.Current != null)
			{
				window.Owner = Application.Current.MainWindow;
			}

			var buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			var ok = new Button() { Content = this._options.OKButtonText, IsDefault = true, MinWidth = 75, Margin = new Thickness(5) };
			ok.Click += (sender, e) => this.Close(true);
			buttons.Children.Add(ok);
			if (this._options.Button == DialogButton.OKCancel)
			{
				// IsCancel lets Escape press this button only when CloseOnEscape is set.
				var cancel = new Button() { Content = "Cancel", IsCancel = this._options.CloseOnEscape, MinWidth = 75, Margin = new Thickness(5) };
				cancel.Click += (sender, e) => this.Close(false);
				buttons.Children.Add(cancel);
			}
			var panel = new DockPanel() { Margin = new Thickness(10) };
			DockPanel.SetDock(buttons, Dock.Bottom);
			panel.Children.Add(buttons);
			if (!string.IsNullOrEmpty(this._options.Message))
			{
				var message = new TextBlock() { Text = this._options.Message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
				DockPanel.SetDock(message, Dock.Top);
				panel.Children.Add(message);
			}
			// Added last, so with DockPanel's default last-child fill the view takes the space
			// left between the message and the buttons.
			var view = this.CreateNewView();
			view.DataContext = this;
			panel.Children.Add(view);
			window.Content = panel;

			// _window is set only while the dialog is open, which Close and Dispose rely on; the
			// finally clears it and unhooks the handler even if showing throws.
			window.Closing += this.Window_Closing;
			this._window = window;
			try
			{
				window.ShowDialog();
			}
			finally
			{
				window.Closing -= this.Window_Closing;
				this._window = null;
			}
			// This is the view model's own DialogResult, not the window's; closing through the
			// title bar leaves it at its previous value, which starts as null.
			return this.DialogResult;
		}

		private void Close(bool result)
		{
			this.DialogResult = result;
			this._window.Close();
		}

		/// <summary>
		/// When a subclass cancels the close, the result is reset to null so a vetoed OK doesn't
		/// report true; the window then stays open.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			this.OnWindowClosing(e);
			if (e.Cancel)
			{
				this.DialogResult = null;
			}
		}

		public virtual void OnWindowClosing(CancelEventArgs e)
		{
		}

		protected abstract FrameworkElement CreateNewView();

		public void Dispose()
		{
			if (this._window != null)
			{
				this._window.Close();
			}
		}
	}
}
