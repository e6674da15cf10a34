/*
 * Carries one ERAM track's state, covering identity, correlation, ownership, position, altitudes,
 * handoff and pointout data, and on-frequency sectors, as an immutable record serialized with
 * MessagePack. Fields are written by integer key, so the wire layout depends on the Key numbers,
 * not on parameter names.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Renumbering or reusing a key would make readers of the old layout decode values into the wrong
/// fields.
/// </summary>
[MessagePackObject]
public record EramTrackDto(
    [property: Key(0)] string AircraftId,
    [property: Key(1)] bool IsCorrelated,
    [property: Key(2)] EramTrackStatus Status,
    [property: Key(3)] TrackOwner Owner,
    [property: Key(4)] GeoPoint Location,
    [property: Key(5)] int? Altitude,
    [property: Key(6)] bool ReachedAssignedAltitude,
    [property: Key(7)] int? GroundSpeed,
    [property: Key(8)] double? GroundTrack,
    [property: Key(9)] VoiceType VoiceType,
    [property: Key(10)] TrackOwner HandoffPeer,
    [property: Key(11)] List<EramPointout> Pointouts,
    [property: Key(12)] TrackOwner RecentHandoffPeer,
    [property: Key(13)] bool RecentHandoffWasForced,
    [property: Key(14)] int? ControllerEnteredAltitude,
    [property: Key(15)] int? LocalInterimAltitude,
    [property: Key(16)] int? InterimAltitude,
    [property: Key(17)] int? ProcedureAltitude,
    [property: Key(18)] string? Scratchpad,
    [property: Key(19)] string? AssignedHeading,
    [property: Key(20)] string? AssignedSpeed,
    [property: Key(21)] List<string> OnFrequencySectorIds) : IEntity
{
    /// <summary>
    /// Not serialized, but derived from Status on read, so it can never disagree with it.
    /// </summary>
    [IgnoreMember]
    public bool IsCoasting => Status == EramTrackStatus.Coasting;
    [IgnoreMember]
    public bool IsFrozen => Status == EramTrackStatus.Frozen;
}
