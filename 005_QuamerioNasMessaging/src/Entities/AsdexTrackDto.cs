// ReSharper disable PropertyCanBeMadeInitOnly.Global

using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// MessagePack serializes this track by keys 0–17, so a new property needs the next unused key
/// rather than a reused one. Status can be tested with the AsdexTrackStatusExtensions helpers,
/// where both Coasting and CoastingVisible count as coasting. Nullable members such as AltitudeTrue
/// and BeaconCode may be absent.
/// </summary>
[MessagePackObject]
public record AsdexTrackDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftId,
    [property: Key(2)] VoiceType VoiceType,
    [property: Key(3)] AsdexTrackStatus Status,
    [property: Key(4)] GeoPoint Location,
    [property: Key(5)] double TrueHeading,
    [property: Key(6)] double? AltitudeTrue,
    [property: Key(7)] int GroundSpeed,
    [property: Key(8)] int? BeaconCode,
    [property: Key(9)] bool IsDuplicateBeaconCode,
    [property: Key(10)] string Callsign,
    [property: Key(11)] string? Category,
    [property: Key(12)] string? AircraftType,
    [property: Key(13)] string? Fix,
    [property: Key(14)] string? Scratchpad1,
    [property: Key(15)] string? Scratchpad2,
    [property: Key(16)] string? CoastListId,
    [property: Key(17)] DateTime? CoastTimeout) : IEntity;
