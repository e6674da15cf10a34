using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// By default, LDB beacon codes and PDB ground speed are inhibited. The VFR symbol and both kinds
/// of destination arrivals are shown. The requested altitude in the FDB and destination departures
/// are hidden. Surveillance range starts at 50.
/// </summary>
public class StarsArea
{
    public string? Id { get; set; }

    public string? Name { get; set; }

    public int SurveillanceRange { get; set; } = 50;

    /// <summary>
    /// List of TRACONs that are considered to be underlying the STARS area for arrivals at their primary airports
    /// </summary>
    public List<string> UnderlyingAirports { get; set; } = [];

    /// <summary>
    /// List of TRACONs that are allowed to track VFR non-modeC aircraft in this stars area's space
    /// </summary>
    public List<string> SsaAirports { get; set; } = [];

    public GeoPoint? VisibilityCenter { get; set; }

    public List<TowerListConfiguration> TowerListConfigurations { get; set; } = [];

    public bool LdbBeaconCodesInhibited { get; set; } = true;

    public bool PdbGroundSpeedInhibited { get; set; } = true;

    public bool UseVfrPositionSymbol { get; set; } = true;

    public bool DisplayRequestedAltInFdb { get; set; } = false;

    public bool ShowDestinationDepartures { get; set; } = false;

    public bool ShowDestinationSatelliteArrivals { get; set; } = true;

    public bool ShowDestinationPrimaryArrivals { get; set; } = true;
}
