using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

/// <summary>
/// A rotating target enclosure.
/// </summary>
public class SaabSaidTarget : ISelectableIcon
{
    /// <summary>
    /// Gets the associated aircraft ID with this target.
    /// </summary>
    public string AircraftId { get; set; }

    /// <summary>
    /// Gets the location of this target.
    /// </summary>
    public GeoPoint Location { get; private set; }

    /// <summary>
    /// Gets or sets the current heading of this target.
    /// </summary>
    public double TrueHeading { get; set; }

    /// <summary>
    /// The heading from the track data.
    /// The rotated heading <see cref="TrueHeading"/> will rotate towards this heading.
    /// </summary>
    public double RequestedHeading { get; private set; }

    /// <summary>
    /// If available, the true ground track.
    /// </summary>
    public double? TrueGroundTrack { get; private set; }

    /// <summary>
    /// Gets the ground speed of this target.
    /// </summary>
    public int GroundSpeed { get; private set; }

    /// <summary>
    /// The location of this target on the screen. Used for selection.
    /// </summary>
    public Point ScreenLocation { get; set; }

    /// <summary>
    /// Gets or sets the history of locations of this target.
    /// </summary>
    public List<GeoPoint> HistoryLocations { get; private set; } = [];

    /// <summary>
    /// Tracks the last time the target rotated.
    /// </summary>
    public DateTime LastRotateTime { get; set; }
    
    public SaabSaidTarget(SaabSaidTargetDto dto)
    {
        // AircraftId is set only here. Update never changes it, so it stays the repository's
        // lookup key.
        AircraftId = dto.AircraftId;
        // Update sets only RequestedHeading. TrueHeading stays 0 until the caller sets it.
        Update(dto);
    }

    public void Update(SaabSaidTargetDto dto)
    {
        Location = dto.Location;
        HistoryLocations = dto.HistoryLocations;
        TrueGroundTrack = dto.TrueGroundTrack;
        GroundSpeed = dto.GroundSpeed;
        // The reported heading becomes the target to turn toward. The repository moves TrueHeading
        // toward it in steps.
        RequestedHeading = dto.TrueHeading;
    }
}
