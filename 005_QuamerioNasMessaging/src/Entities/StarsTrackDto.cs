using MessagePack;
using System.Collections.Generic;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A simulated track as perceived by STARS.
/// </summary>
[MessagePackObject]
public record StarsTrackDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftId,
    [property: Key(2)] bool IsAdsb,
    [property: Key(3)] List<StarsTrackHistoryEntryDto> History,
    [property: Key(4)] bool IsUnsupported,
    [property: Key(5)] GeoPoint Location,
    [property: Key(6)] int? AdjustedAltitude,
    [property: Key(7)] int? ReportedAltitude,
    [property: Key(8)] int? AssignedAltitude,
    [property: Key(9)] bool DisplayRequestedAltitude,
    [property: Key(10)] int? BeaconCode,
    [property: Key(11)] bool IsDuplicateBeaconCode,
    [property: Key(12)] bool IsSpcAcknowledged,
    [property: Key(13)] StarsSpecialPurposeCodes ForcedSpcs,
    [property: Key(14)] TransponderMode TransponderMode,
    [property: Key(15)] int? GroundSpeed,
    [property: Key(16)] double? GroundTrack,
    [property: Key(17)] VoiceType VoiceType,
    [property: Key(18)] string? Scratchpad1,
    [property: Key(19)] bool WasScratchpad1Cleared,
    [property: Key(20)] string? Scratchpad2,
    [property: Key(21)] TrackOwner? Owner,
    [property: Key(22)] TrackOwner? HandoffPeer,
    [property: Key(23)] TrackOwner? HandoffRedirectedBy,
    [property: Key(24)] StarsPointout? Pointout,
    [property: Key(25)] StarsCoastPhase CoastPhase,
    [property: Key(26)] bool IsModeCInhibited,
    [property: Key(27)] bool IsMsawInhibited,
    [property: Key(28)] bool IsCaInhibited,
    [property: Key(29)] bool IsDuplicateBeaconInhibited,
    [property: Key(30)] StarsTpaType? TpaType,
    [property: Key(31)] string? AtpaTargetTrackId,
    [property: Key(32)] double? AtpaAllowedSeparation,
    [property: Key(33)] List<string> AtpaAlertTcps,
    [property: Key(34)] List<string> AtpaMonitorTcps,
    [property: Key(35)] LeaderDirection? GlobalLeaderDirection,
    [property: Key(36)] List<Tcp> ForcedPointoutsTo,
    [property: Key(37)] Dictionary<string, StarsTrackSharedState> SharedState
) : IEntity
{
}
