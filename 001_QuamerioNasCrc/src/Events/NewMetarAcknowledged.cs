
/*
 * Event record naming an airport by ID string; equal IDs give equal events.
 */
namespace Quamerio.Nas.Crc.Events;

public record NewMetarAcknowledged(string AirportId) : IGlobalEvent;
