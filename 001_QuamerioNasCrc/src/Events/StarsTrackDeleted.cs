namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a STARS track is deleted from a display.
/// </summary>
public record StarsTrackDeleted(string TrackId) : IScopedEvent;
