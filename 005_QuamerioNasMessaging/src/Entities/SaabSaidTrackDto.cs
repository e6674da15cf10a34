using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A DTO representing a track that is being controlled by a SAID unit. Note that only a subset of properties is included here.
/// </summary>
/// <param name="Id">The Id of the track.</param>
/// <param name="AircraftId">The aircraft id of the track.</param>
/// <param name="HasFlightPlanData">Whether or not the track has flight plan data.</param>
/// <param name="VoiceType">How the aircraft communicates (voice, receive only, text only).</param>
/// <param name="Status">The status of the track.</param>
/// <param name="Location">The location.</param>
/// <param name="TrueHeading">The true heading.</param>
/// <param name="AltitudeTrue">The altitude true.</param>
/// <param name="GroundSpeed">The ground speed.</param>
/// <param name="BeaconCode">The beacon code.</param>
/// <param name="IsDuplicateBeaconCode">Whether or not the beacon code is duplicate.</param>
/// <param name="Callsign">The callsign.</param>
/// <param name="Category">The performance category (e.g., H, MB).</param>
/// <param name="AircraftType">The aircraft type (usually ICAO).</param>
/// <param name="Fix">The associated fix (usually departure fix).</param>
/// <param name="Scratchpad1">The first scratchpad, if the flight strip is pinboarded.</param>
/// <param name="Scratchpad2">The second scratchpad, if the flight strip is pinboarded.</param>
/// <param name="CoastListId">The associated flight strip coast list.</param>
/// <param name="CoastTimeout">The coast timeout if the flight strip is pinboarded.</param>
[MessagePack.MessagePackObject]
public record SaabSaidTrackDto(
    [property: MessagePack.Key(0)] string Id,
    [property: MessagePack.Key(1)] string AircraftId,
    [property: MessagePack.Key(2)] bool HasFlightPlanData,
    [property: MessagePack.Key(3)] VoiceType VoiceType,
    [property: MessagePack.Key(4)] SaabSaidTrackStatus Status,
    [property: MessagePack.Key(5)] GeoPoint Location,
    [property: MessagePack.Key(6)] double TrueHeading,
    [property: MessagePack.Key(7)] double? AltitudeTrue,
    [property: MessagePack.Key(8)] int GroundSpeed,
    [property: MessagePack.Key(9)] int? BeaconCode,
    [property: MessagePack.Key(10)] bool IsDuplicateBeaconCode,
    [property: MessagePack.Key(11)] string? Callsign,
    [property: MessagePack.Key(12)] string? Category,
    [property: MessagePack.Key(13)] string? AircraftType,
    [property: MessagePack.Key(14)] string? Fix,
    [property: MessagePack.Key(15)] string? Scratchpad1,
    [property: MessagePack.Key(16)] string? Scratchpad2,
    [property: MessagePack.Key(17)] string? CoastListId,
    [property: MessagePack.Key(18)] DateTime? CoastTimeout) : IEntity;
