/*
 * Implements ICommand for asynchronous work. The base class tracks whether its own command is
 * running and combines that with a per-command predicate in CanExecute; AsyncCommand and
 * AsyncCommand<T> supply the delegates. Execute starts RunAsync without returning its task, while
 * ExecuteAsync returns it so callers can await it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quamerio.Nas.Crc.Ui.Commands;

/// <summary>
/// Async commands share one CanExecuteChanged source, raised for all of them by RaiseCanExecuteChanged;
/// a command cannot start again while it runs.
/// </summary>
public abstract class AsyncCommandBase : ICommand
{
    private static event EventHandler? sRequerySuggested;

    private bool mIsExecuting;

    public event EventHandler? CanExecuteChanged
    {
        add => sRequerySuggested += value;
        remove => sRequerySuggested -= value;
    }

    public static void RaiseCanExecuteChanged() => sRequerySuggested?.Invoke(null, EventArgs.Empty);

    /// <summary>
    /// False only while this instance runs; other commands are not blocked.
    /// </summary>
    public bool CanExecute(object? parameter) => !mIsExecuting && CanExecuteCore(parameter);

    /// <summary>
    /// Being async void, an exception from the work surfaces on the caller's synchronization
    /// context instead of in a returned task.
    /// </summary>
    public async void Execute(object? parameter) => await RunAsync(parameter);

    protected async Task RunAsync(object? parameter)
    {
        mIsExecuting = true;
        RaiseCanExecuteChanged();
        try
        {
            await ExecuteCore(parameter);
        }
        finally
        {
            // Reset in finally, so a command that throws can run again.
            mIsExecuting = false;
            RaiseCanExecuteChanged();
        }
    }

    protected abstract bool CanExecuteCore(object? parameter);
    protected abstract Task ExecuteCore(object? parameter);
}

public class AsyncCommand(Func<Task> execute, Func<bool>? canExecute = null) : AsyncCommandBase, IAsyncCommand
{
    public Task ExecuteAsync(object parameter) => RunAsync(parameter);

    protected override bool CanExecuteCore(object? parameter) => canExecute?.Invoke() ?? true;
    protected override Task ExecuteCore(object? parameter) => execute();
}

public class AsyncCommand<T>(Func<T, Task> execute, Func<T, bool>? canExecute = null) : AsyncCommandBase, IAsyncCommand<T>
{
    public Task ExecuteAsync(T parameter) => RunAsync(parameter);

    public bool CanExecute(T parameter) => CanExecute((object?)parameter);

    /// <summary>
    /// A null parameter or one that is not a T makes the command unavailable, even when no
    /// predicate was given.
    /// </summary>
    protected override bool CanExecuteCore(object? parameter) =>
        parameter is T p && (canExecute?.Invoke(p) ?? true);

    protected override Task ExecuteCore(object? parameter) => execute((T)parameter!);
}
