using System;
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a record of a target's altitude and location at a specific time.
/// </summary>
/// <param name="AircraftId">The aircraft's identifier.</param>
/// <param name="CreatedAt">The <see cref="DateTime"/> at which this entry was created.</param>
/// <param name="BeaconCode">The beacon code (squawk) of the aircraft.</param>
/// <param name="Location">The target's position in latitude and longitude.</param>
/// <param name="PressureAltitude">The aircraft's pressure altitude (MSL or FL), in feet.</param>
/// <param name="AdjustedAltitude">The aircraft's adjusted altitude, in feet.</param>
/// <param name="SymbolType">The display symbol type used for this target.</param>
[MessagePackObject]
public record EramTargetHistoryEntryDto (
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftId,
    [property: Key(2)] DateTime CreatedAt,
    [property: Key(3)] int? BeaconCode,
    [property: Key(4)] GeoPoint Location,
    [property: Key(5)] int? PressureAltitude,
    [property: Key(6)] int? AdjustedAltitude,
    [property: Key(7)] EramTargetSymbolType SymbolType) : IEntity;
