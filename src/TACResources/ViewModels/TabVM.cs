/*
 * Base for tab view models with a fixed header. View is created on first access with the tab as
 * data context and reused afterwards. OnIsActiveChanged runs only when IsActive actually changes,
 * and Dispose forwards to OnDispose for subclass cleanup.
 */
using System;
using System.Windows;

namespace TACResources.ViewModels
{
	public abstract class TabVM : BaseVM, IDisposable
	{
		private bool _isActive;
		private FrameworkElement _view;

		public string Header { get; private set; }

		public TabVM(string header)
		{
			this.Header = header;
		}

		public bool IsActive
		{
			get { return this._isActive; }
			set
			{
				if (this.SetField(ref this._isActive, value))
				{
					this.OnIsActiveChanged();
				}
			}
		}

		public FrameworkElement View
		{
			get
			{
				if (this._view == null)
				{
					this._view = this.CreateNewView();
					this._view.DataContext = this;
				}
				return this._view;
			}
		}

		protected virtual void OnIsActiveChanged()
		{
		}

		protected abstract FrameworkElement CreateNewView();

		protected virtual void OnDispose()
		{
		}

		public void Dispose()
		{
			this.OnDispose();
		}
	}
}
