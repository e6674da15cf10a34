using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
///     An event that is fired when the command within <see cref="ViewModels.Asdex.AsdexCommandControlViewModel" /> has been changed
///     by the AsdexScopeView.
/// </summary>
/// <param name="OldCommand">The previous command of the command line.</param>
/// <param name="NewCommand">The new command that the command line triggers.</param>
public record AsdexCommandChanged(AsdexCommand OldCommand, AsdexCommand NewCommand) : IScopedEvent;
