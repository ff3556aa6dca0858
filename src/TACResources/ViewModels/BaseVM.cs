/*
 * Base for view models: SetField assigns a backing field and raises PropertyChanged only when the
 * value differs under the type's default equality. It uses the caller's property name and returns
 * whether the value changed, so setters can react.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TACResources.ViewModels
{
	public abstract class BaseVM : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			this.OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		/// Raises one event per name, in order; nothing is raised when no one has subscribed.
		/// </summary>
		protected void OnPropertyChanged(params string[] propertyNames)
		{
			var handler = this.PropertyChanged;
			if (handler == null)
				return;
			foreach (var name in propertyNames)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
