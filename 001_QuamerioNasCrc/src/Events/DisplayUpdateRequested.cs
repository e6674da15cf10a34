namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Asks the display of the scope to draw a new frame.
/// </summary>
public sealed class DisplayUpdateRequested : IScopedEvent
{
    private DisplayUpdateRequested() { }

    public static DisplayUpdateRequested Instance { get; } = new();
}
