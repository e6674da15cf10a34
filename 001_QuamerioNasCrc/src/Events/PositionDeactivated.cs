namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a signed-in STARS display's position stops being active.
/// </summary>
public sealed class PositionDeactivated : IScopedEvent
{
    private PositionDeactivated() { }

    public static PositionDeactivated Instance { get; } = new();
}
