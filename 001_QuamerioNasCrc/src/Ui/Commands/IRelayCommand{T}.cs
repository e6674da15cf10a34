namespace Quamerio.Nas.Crc.Ui.Commands;

using System.Windows.Input;

/// <summary>
/// Defines a contract for a strongly-typed relay command that can be executed and validated with a specific parameter type.
/// </summary>
/// <typeparam name="T">The type of parameter that can be passed to command methods.</typeparam>
public interface IRelayCommand<in T> : IRelayCommand, ICommand
{
    /// <summary>
    /// Determines whether the command can execute with the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter to validate for command execution, typed as <typeparamref name="T"/>.</param>
    /// <returns><c>true</c> if the command can execute; otherwise, <c>false</c>.</returns>
    public bool CanExecute(T parameter);

    /// <summary>
    /// Executes the command logic with the specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter to be passed to the command, typed as <typeparamref name="T"/>.</param>
    public void Execute(T parameter);
}
