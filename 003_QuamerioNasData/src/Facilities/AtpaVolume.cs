using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// With no data, a volume has a ceiling of 10000, a floor of 0 and a length of 24 nm. It is 1200
/// wide on each side and allows up to 90 degrees of heading deviation. The ranges in the member
/// comments are stored as given, because no setter in this class clamps them.
/// </summary>
public class AtpaVolume
{
    /// <summary>
    /// Unrelated to VolumeId, which holds the STARS identifier.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// ID of the airport this volume is for
    /// </summary>
    public string? AirportId { get; set; }

    /// <summary>
    /// STARS ID of the volume
    /// </summary>
    public string? VolumeId { get; set; }

    /// <summary>
    /// Name of the volume
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// The max altitude aircraft remain in this volume before being lost tracking
    /// </summary>
    public int Ceiling { get; set; } = 10000;

    /// <summary>
    /// (max allowed deviation) The maximum amount of heading change allowed for an aircraft before
    /// it is lost tracking. In degrees. Min 5, Max 90
    /// </summary>
    public int MaximumHeadingDeviation { get; set; } = 90;

    /// <summary>
    /// The location of the runway threshold. For 2.5 calculations, this is the center of the runway threshold
    /// </summary>
    public GeoPoint? RunwayThreshold { get; set; }

    /// <summary>
    /// The minimum altitude where aircraft are first seen
    /// </summary>
    public int Floor { get; set; }

    /// <summary>
    /// The length of the main volume measured in nautical miles. Min 0, Max 100
    /// </summary>
    public double Length { get; set; } = 24d;

    /// <summary>
    /// The magnetic heading calculated
    /// </summary>
    public int MagneticHeading { get; set; }

    /// <summary>
    /// The width of the volume on the left fo the main volume. Min 0, Max 2000
    /// </summary>
    public int WidthLeft { get; set; } = 1200;

    /// <summary>
    /// The width of the volume on the right of the main volume. Min 0, Max 2000
    /// </summary>
    public int WidthRight { get; set; } = 1200;

    /// <summary>
    /// The distance from the center of the 2.5 volume to the threshold. This is used to determine what volume to use. In nm
    /// </summary>
    public double? TwoPointFiveApproachDistance { get; set; }

    /// <summary>
    /// Whether the 2.5 volume is calculated. If the volume is a 2.5 volume this will define the 2.5 volume and
    /// the volumes will alternate to show which should be used.
    /// If it is not a 2.5 volume this define whether any arrival to that airport uses this volume
    /// </summary>
    public bool TwoPointFiveApproachEnabled { get; set; }

    /// <summary>
    /// These lists start empty, so an unconfigured volume has no scratchpad, leader or TCP entries.
    /// </summary>
    public List<AtpaScratchPadEntry> Scratchpads { get; set; } = [];

    /// <summary>
    /// ATPA leader directions
    /// </summary>
    public List<LeaderDirection> LeaderDirections { get; set; } = [];

    public List<AtpaTcpDisplay> Tcps { get; set; } = [];

    /// <summary>
    /// Holds plain IDs only, unlike Tcps, whose entries each carry a cone type.
    /// </summary>
    public List<string> ExcludedTcpIds { get; set; } = [];
}
