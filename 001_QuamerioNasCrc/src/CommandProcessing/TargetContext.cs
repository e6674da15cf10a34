/*
 * Value-equal record grouping an aircraft id and location with a nullable track, altitudes and
 * airport.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.CommandProcessing;

public record TargetContext(string AircraftId, GeoPoint Location, double? TrueGroundTrack, int? Altitude, int? TemporaryAltitude, string? AirportId);
