namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Asks a display to draw again; sent in the display's own scope.
/// </summary>
public sealed class DisplayUpdateRequested : IScopedEvent
{
    private DisplayUpdateRequested() { }

    public static DisplayUpdateRequested Instance { get; } = new();
}
