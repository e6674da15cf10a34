namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when top-down mode is turned on or off in a display's settings.
/// </summary>
public sealed class TopDownModeChanged : IScopedEvent
{
    private TopDownModeChanged() { }

    public static TopDownModeChanged Instance { get; } = new();
}
