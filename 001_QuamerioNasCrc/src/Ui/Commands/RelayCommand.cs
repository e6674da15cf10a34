/*
 * Synchronous ICommand implementations that run a delegate and ask an optional predicate, which
 * defaults to available. Unlike the async commands, each instance raises CanExecuteChanged only
 * when NotifyCanExecuteChanged is called on it.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Commands;

public class RelayCommand(Action execute, Func<bool>? canExecute = null) : IRelayCommand
{
    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => canExecute?.Invoke() ?? true;

    public void Execute(object? parameter) => execute();

    public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

public class RelayCommand<T>(Action<T> execute, Func<T, bool>? canExecute = null) : IRelayCommand<T>
{
    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(T parameter) => canExecute?.Invoke(parameter) ?? true;

    /// <summary>
    /// A parameter that is not a T, null included, reports false.
    /// </summary>
    public bool CanExecute(object? parameter) => parameter is T p && CanExecute(p);

    public void Execute(T parameter) => execute(parameter);

    public void Execute(object? parameter) => execute((T)parameter!);

    public void NotifyCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}
