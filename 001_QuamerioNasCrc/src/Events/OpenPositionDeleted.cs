namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Only the id of the position that closed is known.
/// </summary>
public record OpenPositionDeleted(string Id) : IGlobalEvent;
