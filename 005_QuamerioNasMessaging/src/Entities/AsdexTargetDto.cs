using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Contains information on an aircraft displayed on ASDE-X.
/// </summary>
/// <param name="AircraftId">The ID of the aircraft.</param>
/// <param name="Location">The current location of the aircraft.</param>
/// <param name="HistoryLocations">The locations the aircraft was recently at, most recent first.</param>
/// <param name="TrueHeading">The true heading of the aircraft.</param>
/// <param name="TrueGroundTrack">The true ground track of the aircraft, or null if its ground speed is too slow.</param>
/// <param name="GroundSpeed">The aircraft's ground speed in knots.</param>
/// <param name="AlertsInhibited">Whether the aircraft is currently allowed to trigger ASDE-X alerts.</param>
[MessagePackObject]
public record AsdexTargetDto(
	[property: Key(0)] string AircraftId,
	[property: Key(1)] GeoPoint Location,
	[property: Key(2)] List<GeoPoint> HistoryLocations,
	[property: Key(3)] double TrueHeading,
	[property: Key(4)] double? TrueGroundTrack,
	[property: Key(5)] int GroundSpeed,
	[property: Key(6)] bool AlertsInhibited) : IEntity;
