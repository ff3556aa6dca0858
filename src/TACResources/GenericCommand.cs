/*
 * ICommand wrappers around a delegate that are always executable; the non-generic form ignores the
 * command parameter. CanExecuteChanged accepts and drops subscriptions, as the executable state
 * never changes.
 */
using System;
using System.Windows.Input;

namespace TACResources
{
	public class GenericCommand : GenericCommand<object>
	{
		public GenericCommand(Action execute)
			: base(parameter => execute())
		{
		}
	}

	public class GenericCommand<T> : ICommand
	{
		private readonly Action<T> _execute;

		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public GenericCommand(Action<T> execute)
		{
			this._execute = execute;
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		/// <summary>
		/// The parameter is cast to T, so a value of another type throws InvalidCastException.
		/// </summary>
		public void Execute(object parameter)
		{
			this._execute((T)parameter);
		}
	}
}
