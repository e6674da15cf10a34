using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

/// <summary>
/// Client-side copy of a track received from the feed; every field except AircraftId is overwritten
/// by Update.
/// </summary>
public class Track
{
    public string AircraftId { get; }

    /// <summary>
    /// True if the track is linked to a flight plan.
    /// </summary>
    public bool IsCorrelated { get; set; }

    /// <summary>
    /// Indicates special conditions about a track.
    /// </summary>
    public EramTrackStatus Status { get; set; }

    /// <summary>
    /// If correlated, the sector which owns the flight plan. Otherwise the sector that owns the track.
    /// </summary>
    public TrackOwner Owner { get; set; }

    /// <summary>
    /// The current location of the track.
    /// </summary>
    public GeoPoint Location { get; set; }

    /// <summary>
    /// The current mode C altitude of the track. Nullable if the track is uncorrelated and Status has Uncorrelated set.
    /// </summary>
    public int? Altitude { get; set; }

    public bool ReachedAssignedAltitude { get; set; }

    /// <summary>
    /// The ground speed of the track. Nullable if the track is uncorrelated and Status has Uncorrelated set.
    /// </summary>
    public int? GroundSpeed { get; set; }

    /// <summary>
    /// The ground track (course) of the track. Nullable if the track is uncorrelated and Status has Uncorrelated set.
    /// </summary>
    public double? GroundTrack { get; set; }

    /// <summary>
    /// The track's voice type.
    /// </summary>
    public VoiceType VoiceType { get; set; }

    /// <summary>
    /// The ownership of the current sector owner's handoff.
    /// </summary>
    public TrackOwner? HandoffPeer { get; set; }

    /// <summary>
    /// A list of Pointouts.
    /// </summary>
    public List<EramPointout> Pointouts { get; set; } = [];

    /// <summary>
    /// The most recent handoff peer (i.e. destination of current handoff or recent handoff destination)
    /// </summary>
    public TrackOwner? RecentHandoffPeer { get; set; }
    public bool RecentHandoffWasForced { get; set; }
    public int? ControllerEnteredAltitude { get; set; }

    public int? LocalInterimAltitude { get; set; }

    /// <summary>
    /// The high or low interim altitude specified by the controller. Nonnull unless the track is uncorrelated and
    /// Status has Uncorrelated set.
    /// </summary>
    public int? InterimAltitude { get; set; }

    public int? ProcedureAltitude { get; set; }

    /// <summary>
    /// The primary scratchpad. Values are space separated.
    /// </summary>
    public string? Scratchpad { get; set; }

    public string? AssignedHeading { get; set; }
    public string? AssignedSpeed { get; set; }

    /// <summary>
    /// Not set by Update; TrackManager computes it and keeps it across updates unless position,
    /// speed or course change.
    /// </summary>
    public GeoPoint? VelocityVectorEndPoint { get; set; }

    public List<string> OnFrequencySectorIds { get; set; } = [];
    
    public bool IsCoasting => Status == EramTrackStatus.Coasting;
    public bool IsFrozen => Status == EramTrackStatus.Frozen;

    /// <summary>
    /// AircraftId is fixed here and is the repository key, so Update never changes it.
    /// </summary>
    public Track(EramTrackDto dto)
    {
        AircraftId = dto.AircraftId;
        Update(dto);
    }

    public void Update(EramTrackDto dto)
    {
        IsCorrelated = dto.IsCorrelated;
        Status = dto.Status;
        Owner = dto.Owner;
        Location = dto.Location;
        Altitude = dto.Altitude;
        ReachedAssignedAltitude = dto.ReachedAssignedAltitude;
        GroundSpeed = dto.GroundSpeed;
        GroundTrack = dto.GroundTrack;
        VoiceType = dto.VoiceType;
        HandoffPeer = dto.HandoffPeer;
        // The DTO's lists are assigned directly rather than copied into this track.
        Pointouts = dto.Pointouts;
        RecentHandoffPeer = dto.RecentHandoffPeer;
        RecentHandoffWasForced = dto.RecentHandoffWasForced;
        ControllerEnteredAltitude = dto.ControllerEnteredAltitude;
        LocalInterimAltitude = dto.LocalInterimAltitude;
        InterimAltitude = dto.InterimAltitude;
        ProcedureAltitude = dto.ProcedureAltitude;
        Scratchpad = dto.Scratchpad;
        AssignedHeading = dto.AssignedHeading;
        AssignedSpeed = dto.AssignedSpeed;
        OnFrequencySectorIds = dto.OnFrequencySectorIds;
    }
}
