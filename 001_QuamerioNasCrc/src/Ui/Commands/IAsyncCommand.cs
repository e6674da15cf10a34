namespace Quamerio.Nas.Crc.Ui.Commands;

using System.Threading.Tasks;
using System.Windows.Input;

/// <summary>
/// Defines a contract for a command that supports asynchronous execution.
/// </summary>
/// <remarks>
/// An async command combines the functionality of <see cref="ICommand"/> with asynchronous execution support.
/// It allows the command to be executed asynchronously while still providing standard command binding capabilities.
/// The non-generic version takes an untyped parameter.
/// </remarks>
public interface IAsyncCommand : ICommand
{
    /// <summary>
    /// Asynchronously executes the command logic.
    /// </summary>
    /// <param name="parameter">The parameter to be passed to the command.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous execution operation.</returns>
    /// <remarks>
    /// This method performs the actual work of the command with an untyped parameter.
    /// The execution is independent of the standard command execution flow.
    /// </remarks>
    public Task ExecuteAsync(object parameter);
}

/// <summary>
/// Defines a contract for a command that supports asynchronous execution.
/// </summary>
/// <typeparam name="T">The type of parameter that can be passed to the command.</typeparam>
/// <remarks>
/// An async command combines the functionality of <see cref="ICommand"/> with asynchronous execution support.
/// It allows the command to be executed asynchronously while still providing standard command binding capabilities.
/// </remarks>
public interface IAsyncCommand<T> : ICommand
{
    /// <summary>
    /// Asynchronously executes the command logic with a strongly-typed parameter.
    /// </summary>
    /// <param name="parameter">The parameter to be passed to the command, typed as <typeparamref name="T"/>.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous execution operation.</returns>
    /// <remarks>
    /// This method provides type-safe parameter access and performs the actual work of the command asynchronously.
    /// The execution is independent of the standard command execution flow.
    /// </remarks>
    public Task ExecuteAsync(T parameter);

    /// <summary>
    /// Determines whether the command can execute with the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter to validate for command execution, typed as <typeparamref name="T"/>.</param>
    /// <returns><c>true</c> if the command can execute; otherwise, <c>false</c>.</returns>
    /// <remarks>
    /// This method provides type-safe parameter validation before command execution.
    /// It's commonly used to enable/disable UI elements based on current state and parameter validation.
    /// </remarks>
    public bool CanExecute(T parameter);
}
