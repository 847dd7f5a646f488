/*
 * Lets callers holding a plain ICommand trigger a can-execute recheck by casting it to each
 * supported command type.
 */
using Prism.Commands;
using System.Windows.Input;

namespace CyneRix.ClientApp.Extensions
{
	public static class CommandExtensions
	{
		public static void RaiseCanExecuteChanged(this ICommand command)
		{
			// Each type check stands alone, and a command of any other type is ignored without
			// error.
			if (command is DelegateCommand)
			{
				((DelegateCommand)command).RaiseCanExecuteChanged();
			}
			
			// A DelegateCommand<T> of any parameter type (e.g. the rows' commands) rechecks too.
			if (command is DelegateCommandBase and not DelegateCommand)
			{
				((DelegateCommandBase)command).RaiseCanExecuteChanged();
			}

			// A RelayCommand of any parameter type rechecks through WPF's requery.
			if (command?.GetType() is { IsGenericType: true } type && type.GetGenericTypeDefinition() == typeof(Helper.RelayCommand<>))
			{
				CommandManager.InvalidateRequerySuggested();
			}
		}
	}
}
