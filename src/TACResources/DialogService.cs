/*
 * Process-wide singleton behind the shared busy, progress and cancel UI and simple dialogs.
 * Message, Progress and the cancellation flags raise PropertyChanged through BaseVM. Begin,
 * BeginProcess and EndProcess keep a nesting count, so the wait cursor shows from the first start
 * until the last end. Setting IsCancelling also fires IsCancellingChanged for listeners that don't
 * bind to properties.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TACResources.ViewModels;

namespace TACResources
{
	public class DialogService : BaseVM
	{
		private static readonly DialogService _instance = new DialogService();
		private int _processCount;
		private string _message;
		private double _progress;
		private bool _showProgress;
		private bool _isCancellable;
		private bool _isCancelling;

		public static DialogService Instance
		{
			get { return _instance; }
		}

		public event Action IsCancellingChanged;

		public string Message
		{
			get { return this._message; }
			set { this.SetField(ref this._message, value); }
		}

		public double Progress
		{
			get { return this._progress; }
			set { this.SetField(ref this._progress, value); }
		}

		public bool ShowProgress
		{
			get { return this._showProgress; }
			set { this.SetField(ref this._showProgress, value); }
		}

		public bool IsCancellable
		{
			get { return this._isCancellable; }
			set { this.SetField(ref this._isCancellable, value); }
		}

		public bool IsCancelling
		{
			get { return this._isCancelling; }
			set
			{
				// The event fires only when the value actually changes, so setting true twice
				// notifies once.
				if (this.SetField(ref this._isCancelling, value) && this.IsCancellingChanged != null)
				{
					this.IsCancellingChanged();
				}
			}
		}

		public void ShowMessage(string message)
		{
			MessageBox.Show(message, "TAC");
		}

		/// <summary>
		/// The exception goes only to trace output; the user sees the given message, not the
		/// exception text.
		/// </summary>
		public void ShowException(Exception exception, string title, string message)
		{
			System.Diagnostics.Trace.WriteLine(exception);
			MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Returns false with folder set to null when the user doesn't confirm; a null initial
		/// folder becomes an empty path.
		/// </summary>
		public bool ShowSelectFolderDialog(string title, out string folder, string initialFolder)
		{
			using (var dialog = new System.Windows.Forms.FolderBrowserDialog() { Description = title, SelectedPath = initialFolder ?? "" })
			{
				var selected = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK;
				folder = selected ? dialog.SelectedPath : null;
				return selected;
			}
		}

		/// <summary>
		/// Meant for a using block: disposing the handle clears IsCancellable and ends the process,
		/// even if an outer process is still running.
		/// </summary>
		public IDisposable Begin(bool isCancellable)
		{
			this.IsCancellable = isCancellable;
			this.BeginProcess();
			return new Process(this);
		}

		/// <summary>
		/// Begin twice and end once keeps the wait cursor; only the end that brings the count back
		/// to zero restores the default cursor.
		/// </summary>
		public void BeginProcess()
		{
			if (this._processCount++ == 0)
			{
				Mouse.OverrideCursor = Cursors.Wait;
			}
		}

		public void EndProcess()
		{
			if (--this._processCount == 0)
			{
				Mouse.OverrideCursor = null;
			}
		}

		private class Process : IDisposable
		{
			private readonly DialogService _service;

			public Process(DialogService service)
			{
				this._service = service;
			}

			public void Dispose()
			{
				this._service.IsCancellable = false;
				this._service.EndProcess();
			}
		}
	}
}
