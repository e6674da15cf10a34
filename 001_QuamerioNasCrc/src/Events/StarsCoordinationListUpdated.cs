namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when a STARS coordination list is received, changed or dropped.
/// </summary>
public record StarsCoordinationListUpdated(string ListId) : IScopedEvent;
