using Quamerio.Nas.Crc.Ui.Displays.Asdex;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Asks the ASDE-X window manager to show another cursor over the display.
/// </summary>
public record AsdexCursorChangeRequested(CursorType CursorType) : IScopedEvent;
