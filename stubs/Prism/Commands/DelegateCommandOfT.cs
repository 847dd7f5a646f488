/*
 * Stand-in for Prism's Prism.Commands.DelegateCommand<T> (the Prism package is not served here).
 * An ICommand that runs an Action<T> with the command parameter; the optional Func<T, bool>
 * tells whether it may run for that parameter.
 */
using System;

namespace Prism.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter) => canExecuteMethod((T)parameter);

        public override void Execute(object parameter) => executeMethod((T)parameter);
    }
}
