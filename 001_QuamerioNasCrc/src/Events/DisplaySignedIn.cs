namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a STARS display signs in.
/// </summary>
public sealed class DisplaySignedIn : IScopedEvent
{
    private DisplaySignedIn() { }

    public static DisplaySignedIn Instance { get; } = new();
}
