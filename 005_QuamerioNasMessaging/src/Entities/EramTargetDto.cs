using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents the current state of an ERAM radar target.
/// </summary>
/// <param name="AircraftId">The aircraft's identifier.</param>
/// <param name="AdsbFlightId">The ADS-B flight identifier of the target.</param>
/// <param name="BeaconCode">The 4-digit octal numeric value assigned to the aircraft's transponder</param>
/// <param name="AdjustedAltitude">The aircraft's adjusted altitude, in feet.</param>
/// <param name="VerticalSpeed">The aircraft's vertical speed, in feet per minute, or null if unknown/not available.</param>
/// <param name="Location">The 2D latitude and longitude of the aircraft's current position.</param>
/// <param name="GroundSpeed">The aircraft's ground speed in knots.</param>
/// <param name="GroundTrack">The aircraft's ground track, in degrees.</param>
/// <param name="SymbolType">The symbol type for displaying the aircraft on radar.</param>
/// <param name="WasModeCPreviouslyReceived">TRUE if Mode C altitude was previously received.</param>
/// <param name="BlinkSpc">Whether the target's special code indication blinks.</param>
[MessagePackObject]
public record EramTargetDto (
[property: Key(0)] string AircraftId, 
[property: Key(1)] string AdsbFlightId, 
[property: Key(2)] int? BeaconCode, 
[property: Key(3)] int? AdjustedAltitude, 
[property: Key(4)] int? VerticalSpeed, 
[property: Key(5)] GeoPoint Location, 
[property: Key(6)] int? GroundSpeed, 
[property: Key(7)] double? GroundTrack, 
[property: Key(8)] EramTargetSymbolType SymbolType, 
[property: Key(9)] bool WasModeCPreviouslyReceived, 
[property: Key(10)] bool BlinkSpc) : IEntity;
