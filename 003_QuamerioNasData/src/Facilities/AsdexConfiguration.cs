using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Every list here starts empty rather than null, so a new configuration can be iterated without
/// null checks.
/// </summary>
public class AsdexConfiguration
{
    /// <summary>
    /// Unique identifier to the video map in use
    /// </summary>
    public string? VideoMapId { get; set; }

    /// <summary>
    /// counterclockwise rotation needed to orient videomap up
    /// </summary>
    public int DefaultRotation { get; set; }

    /// <summary>
    /// Starts at 100 when the data does not supply a value.
    /// </summary>
    public int DefaultZoomRange { get; set; } = 100;

    /// <summary>
    /// default position link if login fails
    /// </summary>
    public string? DefaultPositionId { get; set; }

    /// <summary>
    /// visibility range for non-IFR aircraft
    /// </summary>
    public int TargetVisibilityRange { get; set; } = 15;

    /// <summary>
    /// visibility ceiling for non-IFR aircraft
    /// </summary>
    public int TargetVisibilityCeiling { get; set; } = 1500;

    /// <summary>
    /// Nullable with no default, so consumers must handle a configuration that has no tower
    /// location.
    /// </summary>
    public GeoPoint? TowerLocation { get; set; }

    /// <summary>
    /// Empty by default. When no rule matches, UseDestinationIdAsFix decides whether the
    /// destination ID stands in.
    /// </summary>
    public List<AsdexFixRule> FixRules { get; set; } = [];

    /// <summary>
    /// Use destination ID as departure fix rule if no matching fix
    /// </summary>
    public bool UseDestinationIdAsFix { get; set; } = true;

    public List<AsdexRunwayConfiguration> RunwayConfigurations { get; set; } = [];

    public List<AsdexPosition> Positions { get; set; } = [];
}
