using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// All lists start empty, so a freshly built configuration can be serialized and iterated without
/// null checks.
/// </summary>
public class EramConfiguration
{
    /// <summary>
    /// Sectors configured for the host facility
    /// </summary>
    public List<EramSector> Sectors { get; set; } = [];
    /// <summary>
    /// Last updated time provided from eram data file
    /// </summary>
    public System.DateTime? EramDataLastUpdatedAt { get; set; }

    public string? NasId { get; set; }

    public List<GeoMap> GeoMaps { get; set; } = [];

    /// <summary>
    /// Checklist entries are plain strings and keep their list order.
    /// </summary>
    public List<string> EmergencyChecklist { get; set; } = [];

    public List<string> PositionReliefChecklist { get; set; } = [];

    /// <summary>
    /// ATOP Assigns each sector a two letter code. This is the first letter of the two letter code.
    /// </summary>
    public char? AtopHandoffLetter { get; set; }

    /// <summary>
    /// Make up of internal airports to the facility which are used to determine what base SID route segment gets selected. From EDST documentation 15-3-4: "internal airports is the list of airports within the Artcc, including associated TRACONs"
    /// </summary>
    public List<string> InternalAirports { get; set; } = [];

    /// <summary>
    /// Defaults to zero when the data does not supply it.
    /// </summary>
    public int ConflictAlertFloor { get; set; }

    /// <summary>
    /// Each bank carries its own category, priority and subset. An empty list means no banks are
    /// configured.
    /// </summary>
    public List<EramBeaconCodeBank> BeaconCodeBanks { get; set; } = [];

    /// <summary>
    /// Asr sites are for secondary radar purposes
    /// </summary>
    public List<AsrSite> AsrSites { get; set; } = [];

    /// <summary>
    /// STARS equivalent IDs for each of your neighboring facilities. This is utilized to convert track.trackingController to your Field E.
    /// </summary>
    public List<EramNeighboringStarsConfiguration> NeighboringStarsConfigurations { get; set; } = [];

    /// <summary>
    /// CAATS IDs for neighbors. Only needed for your international neighbors
    /// </summary>
    public List<EramNeighboringCaatsConfiguration> NeighboringCaatsConfigurations { get; set; } = [];

    /// <summary>
    /// Coordination fixes for your facility
    /// </summary>
    public List<string> CoordinationFixes { get; set; } = [];

    /// <summary>
    /// The reference fixes for who your facility is next to
    /// </summary>
    public List<string> ReferenceFixes { get; set; } = [];

    /// <summary>
    /// Airports that are assigned single character IDs by ERAM. Used in formatting Field D.
    /// </summary>
    public List<AirportSingleChar> AirportSingleChars { get; set; } = [];
}
