namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a STARS display signs out.
/// </summary>
public sealed class DisplaySignedOut : IScopedEvent
{
    private DisplaySignedOut() { }

    public static DisplaySignedOut Instance { get; } = new();
}
