using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a track is acquired, drop, or handed off so we can force a cache invalidation of the data tag, etc.
/// </summary>
public record StarsTrackUpdated(Track Track) : IScopedEvent;
