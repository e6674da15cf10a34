namespace Quamerio.Nas.Crc.Ui.Commands;

using System.Windows.Input;

/// <summary>
/// Implementations raise CanExecuteChanged only when asked through the method below.
/// </summary>
public interface IRelayCommand : ICommand
{
    /// <summary>
    /// Forces the command to raise the <see cref="ICommand.CanExecuteChanged"/> event.
    /// </summary>
    /// <remarks>
    /// Call this method when the underlying conditions that determine whether the command can execute have changed.
    /// This triggers UI updates to enable or disable commands appropriately.
    /// </remarks>
    public void NotifyCanExecuteChanged();
}
