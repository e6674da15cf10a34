
/*
 * Event record wrapping an aircraft-ID HashSet; record equality compares the set by reference.
 */
namespace Quamerio.Nas.Crc.Events;

public record KnownAircraftIdsRequested(HashSet<string> AircraftIds) : IGlobalEvent;
