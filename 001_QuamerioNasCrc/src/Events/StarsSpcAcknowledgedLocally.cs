namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a special code on a STARS track is acknowledged on this display only.
/// </summary>
public record StarsSpcAcknowledgedLocally(string TrackId) : IScopedEvent;
