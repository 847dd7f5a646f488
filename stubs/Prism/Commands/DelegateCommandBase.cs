/*
 * Stand-in for Prism's Prism.Commands.DelegateCommandBase (the Prism package is not served here).
 * The ICommand part shared by DelegateCommand and DelegateCommand<T>: RaiseCanExecuteChanged
 * raises CanExecuteChanged on the thread that created the command, so bound controls recheck it.
 */
using System;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged()
        {
            if (context != null && context != SynchronizationContext.Current)
            {
                context.Post(_ => CanExecuteChanged?.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
