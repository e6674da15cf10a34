/*
 * Wraps the latest StarsTrackDto for one track. The dto's fields are exposed as read-only
 * properties, and the class adds locally settable display state and flags computed from both.
 * Update swaps in a new dto, increments UpdateCount and stamps UpdatedAt. Properties backed by the
 * dto therefore always show the newest data, while locally set properties carry over between
 * updates. FlightTypeExtensions supply bitwise helpers for the StarsFlightType flags that
 * IsArrival, IsDeparture and IsOverflight read.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Common;
using StarsTpaType = Quamerio.Nas.Messaging.Entities.StarsTpaType;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

public static class FlightTypeExtensions
{
    /// <summary>
    /// Each helper returns a new value and leaves the input unchanged: Set ORs the flags in, Clear
    /// ANDs with their complement, and Toggle XORs. For example, Toggle(Arrival) on a value holding
    /// only Arrival gives zero.
    /// </summary>
    public static StarsFlightType Set(this StarsFlightType fields, StarsFlightType flags) => 
        fields | flags;

    public static StarsFlightType Clear(this StarsFlightType fields, StarsFlightType flags) => 
        fields & ~flags;

    public static StarsFlightType Toggle(this StarsFlightType fields, StarsFlightType flags) => 
        fields ^ flags;
}

public class Track
{
    /// <summary>
    /// Replaced as a whole by Update, and every property in the backing region reads from whichever
    /// dto is current.
    /// </summary>
    private StarsTrackDto mTrackDto;

    public Track(StarsTrackDto dto)
    {
        mTrackDto = dto;
        // The constructor's dto counts as the first update, so UpdateCount starts at 1 and rises
        // by one on each Update call.
        UpdateCount = 1;
        UpdatedAt = DateTime.UtcNow;
        AssignedLeaderDirection = LeaderDirection.Default;
    }

    #region Backing Dto Props

    public string Id => mTrackDto.Id;
    public string AircraftId => mTrackDto.AircraftId;
    public bool IsAdsb => mTrackDto.IsAdsb;
    /// <summary>
    /// These list properties hand out the dto's own list objects, so after Update they point at the
    /// new dto's lists.
    /// </summary>
    public List<StarsTrackHistoryEntryDto> History => mTrackDto.History;
    public bool IsUnsupported => mTrackDto.IsUnsupported;
    public GeoPoint Location => mTrackDto.Location;
    public int? AdjustedAltitude => mTrackDto.AdjustedAltitude;
    public int? ReportedAltitude => mTrackDto.ReportedAltitude;
    public int? AssignedAltitude => mTrackDto.AssignedAltitude;
    public bool DisplayRequestedAltitude => mTrackDto.DisplayRequestedAltitude;
    public int? BeaconCode => mTrackDto.BeaconCode;
    public bool IsDuplicateBeaconCode => mTrackDto.IsDuplicateBeaconCode;
    public bool IsSpcAcknowledged => mTrackDto.IsSpcAcknowledged;
    public StarsSpecialPurposeCodes ForcedSpcs => mTrackDto.ForcedSpcs;
    public TransponderMode TransponderMode => mTrackDto.TransponderMode;
    public int? GroundSpeed => mTrackDto.GroundSpeed;
    public double? GroundTrack => mTrackDto.GroundTrack;
    public VoiceType VoiceType => mTrackDto.VoiceType;
    public string? Scratchpad1 => mTrackDto.Scratchpad1;
    public bool WasScratchpad1Cleared => mTrackDto.WasScratchpad1Cleared;
    public string? Scratchpad2 => mTrackDto.Scratchpad2;
    public TrackOwner? Owner => mTrackDto.Owner;
    public TrackOwner? HandoffPeer => mTrackDto.HandoffPeer;
    public TrackOwner? HandoffRedirectedBy => mTrackDto.HandoffRedirectedBy;
    public StarsPointout? Pointout => mTrackDto.Pointout;
    public StarsCoastPhase CoastPhase => mTrackDto.CoastPhase;
    public bool IsModeCInhibited => mTrackDto.IsModeCInhibited;
    public bool IsMsawInhibited => mTrackDto.IsMsawInhibited;
    public bool IsCaInhibited => mTrackDto.IsCaInhibited;
    public bool IsDuplicateBeaconInhibited => mTrackDto.IsDuplicateBeaconInhibited;
    public string? AtpaTargetTrackId => mTrackDto.AtpaTargetTrackId;
    public double? AtpaAllowedSeparation => mTrackDto.AtpaAllowedSeparation;
    public List<string> AtpaAlertTcps => mTrackDto.AtpaAlertTcps;
    public List<string> AtpaMonitorTcps => mTrackDto.AtpaMonitorTcps;
    public LeaderDirection? GlobalLeaderDirection => mTrackDto.GlobalLeaderDirection;
    public List<Tcp> ForcedPointoutsTo => mTrackDto.ForcedPointoutsTo;

    #endregion

    #region Derived and Supplementary Info

    public int UpdateCount { get; set; }
    public DateTime UpdatedAt { get; set; }
    public bool IsOurTrack { get; set; }
    public bool IsOurAtpaAlertTcp { get; set; }
    public bool IsOurAtpaMonitorTcp { get; set; }
    public bool IsForcedPointout { get; set; }
    public bool DisplayBeaconCode { get; set; }
    public bool IsGhostSuppressed { get; set; }
    public bool ForceGhostQualification { get; set; }
    public bool IsGhostingEnabled { get; set; }
    public DateTime? SoundSpcAlertUntil { get; set; }
    public bool IsSpcAcknowledgedLocally { get; set; }
    public string? Category { get; set; }
    public double? DistanceFromDepartureAirport { get; set; }
    public double? DistanceToDestinationAirport { get; set; }
    public StarsFlightType FlightType { get; set; }
    public bool IsPrimaryArrival { get; set; }
    public DataBlockFormat DataBlockFormat { get; set; }
    public bool DataBlockIsFilteredOut { get; set; }
    public bool ForceFdb { get; set; }
    public bool WasPreviouslyOwned { get; set; }
    public DateTime? HandoffAcceptedAt { get; set; }
    public bool IsRecentlyAcceptedIncomingPointout { get; set; }
    public DateTime? OutgoingPointoutAcceptedAt { get; set; }
    public char? OwnerPositionSymbol { get; set; }
    public LeaderDirection AssignedLeaderDirection { get; set; }
    public bool DisplayPtl { get; set; }
    public bool ShowWhoIndicator { get; set; }
    public StarsTpaType TpaType { get; set; }
    /// <summary>
    /// A null TpaType in the dto falls back to the enum default. This is separate from TpaType,
    /// which is only set locally.
    /// </summary>
    public StarsTpaType RemoteTpaType => mTrackDto.TpaType ?? default;
    public double TpaSize { get; set; }
    public bool? DisplayTpaSize { get; set; }
    public bool? DisplayTpaAlertCones { get; set; }
    public bool? DisplayTpaMonitorCones { get; set; }
    public bool? DisplayTpaIntrail { get; set; }
    public DateTime? IsQueriedUntil { get; set; }
    public bool IsHighlighted { get; set; }

    #endregion

    #region Computed Properties

    public bool IsAssociated => Owner != null;
    /// <summary>
    /// A track is correlated only when it is supported and its coast phase is None; any other coast
    /// phase makes it coasting.
    /// </summary>
    public bool IsCorrelated => !IsUnsupported && !IsCoasting;
    public bool IsCoasting => CoastPhase != StarsCoastPhase.None;
    public bool IsCoastPhase2 => CoastPhase == StarsCoastPhase.Phase2;
    public bool IsIdenting => TransponderMode.HasFlag(TransponderMode.Identing);
    public bool IsSquawkingVfr => BeaconCode == 1200;
    public bool IsArrival => FlightType.HasFlag(StarsFlightType.Arrival);
    public bool IsDeparture => FlightType.HasFlag(StarsFlightType.Departure);
    public bool IsOverflight => FlightType.HasFlag(StarsFlightType.Overflight);
    public bool IsSatelliteArrival => IsArrival && !IsPrimaryArrival;
    /// <summary>
    /// Checks only that a time is present, so a time already in the past still reads as queried
    /// until the property is cleared.
    /// </summary>
    public bool IsQueried => IsQueriedUntil.HasValue;
    /// <summary>
    /// Coast phase 2 hides the data block even when the filter lets it through, and HasFdb and
    /// HasLdb both depend on this.
    /// </summary>
    public bool HasDataBlock => !DataBlockIsFilteredOut && !IsCoastPhase2;
    public bool HasFdb => HasDataBlock && DataBlockFormat == DataBlockFormat.Full;
    public bool HasLdb => HasDataBlock && DataBlockFormat == DataBlockFormat.Limited;
    /// <summary>
    /// A null beacon code compares as not equal to true, so the result is false.
    /// </summary>
    public bool IsSquawkingSpc => BeaconCode?.IsStarsSpecialPurposeCode() == true;

    #endregion

    public void Update(StarsTrackDto dto)
    {
        mTrackDto = dto;
        UpdateCount++;
        UpdatedAt = DateTime.UtcNow;
    }

    /// <summary>
    /// When HandoffPeer is null, the check stops and returns false without calling Matches.
    /// </summary>
    public bool IsIncomingHandoffTo(SectorSpec sector, IReadOnlyCollection<Tcp> tcps) =>
        HandoffPeer != null && HandoffPeer.Matches(sector, tcps);
}
