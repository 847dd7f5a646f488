/*
 * Command with a typed parameter. The parameter is cast to T, or converted when XAML passes text
 * (CommandParameter="True" for a bool command). CanExecuteChanged is tied to WPF's requery, so
 * RaiseCanExecuteChanged makes every bound control check its command again.
 */
using System;
using System.Windows.Input;

namespace CyneRix.ClientApp.Helper;

public class RelayCommand<T> : ICommand
{
    private readonly Action<T> execute;
    private readonly Func<T, bool> canExecute;

    public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter) => canExecute?.Invoke(Cast(parameter)) ?? true;

    public void Execute(object parameter) => execute(Cast(parameter));

    public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();

    private static T Cast(object parameter) => parameter switch
    {
        T value => value,
        IConvertible convertible when typeof(IConvertible).IsAssignableFrom(typeof(T)) => (T)convertible.ToType(typeof(T), null),
        _ => default
    };
}
