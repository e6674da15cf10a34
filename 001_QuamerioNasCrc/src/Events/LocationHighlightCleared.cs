namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a highlighted location is no longer to be shown.
/// </summary>
public sealed class LocationHighlightCleared : IScopedEvent
{
    private LocationHighlightCleared() { }

    public static LocationHighlightCleared Instance { get; } = new();
}
