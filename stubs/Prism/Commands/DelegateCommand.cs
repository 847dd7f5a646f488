/*
 * Stand-in for Prism's Prism.Commands.DelegateCommand (the Prism package is not served here).
 * An ICommand that runs an Action; the optional Func<bool> tells whether it may run.
 */
using System;

namespace Prism.Commands
{
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private readonly Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(object parameter) => canExecuteMethod();

        public override void Execute(object parameter) => executeMethod();
    }
}
