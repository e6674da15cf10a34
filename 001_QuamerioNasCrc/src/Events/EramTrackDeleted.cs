/*
 * A scoped event that names, by aircraft id, an ERAM track that was deleted.
 */
namespace Quamerio.Nas.Crc.Events;

public record EramTrackDeleted(string AircraftId) : IScopedEvent;
