/*
 * Holds the ASDE-X display state that is saved as a preference set, including data block field
 * toggles, list placements, brightness and character sizes, and per-window settings, and is
 * serialized with Newtonsoft.Json. Index and OperatingInitials are both derived from Id and marked
 * JsonIgnore, so only Id is written and read back.
 */
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

/// <summary>
/// POCO representing the configuration of anything relating to the ASDE-X display's state that can be stored as a preference set
/// </summary>
public class PrefSet
{
    public string? Id { get; set; }

    /// <summary>
    /// Parses the last two characters of Id as an integer, so "AB03" gives 3; an Id shorter than
    /// two characters or ending in non-digits makes int.Parse throw rather than return null.
    /// </summary>
    [JsonIgnore]
    public int? Index => Id is null
        ? null
        : int.Parse(Id[^2..]);

    /// <summary>
    /// Takes everything except the last two characters of Id, so "AB03" gives "AB"; null when Id is
    /// null.
    /// </summary>
    [JsonIgnore]
    public string? OperatingInitials => Id?[..^2];

    public string? Title { get; set; }
    public DcbPosition DcbPosition { get; set; }
    public bool ShowCoastList { get; set; } = true;
    /// <summary>
    /// The coast list, alert message and preview area locations each default to a fresh
    /// RelativeLocation with the same list reposition size and reference size, differing only in
    /// their starting point.
    /// </summary>
    public RelativeLocation CoastListLocation { get; set; } = new(new Point(1000, 150), AsdexDisplayContext.LIST_REPOSITION_SIZE, new Size(1300, 900));
    public bool ShowAircraftTypeInDb { get; set; } = true;
    public bool ShowAltitudeInDb { get; set; }
    public bool ShowSensorsInDb { get; set; }
    public bool ShowAircraftCategoryInDb { get; set; }
    public bool ShowVelocityInDb { get; set; }
    public bool ShowFixInDb { get; set; } = true;
    public bool ShowScratchpadsInDb { get; set; } = true;
    public RelativeLocation AlertMessageLocation { get; set; } = new(new Point(300, 150), AsdexDisplayContext.LIST_REPOSITION_SIZE, new Size(1300, 900));
    public RelativeLocation PreviewAreaLocation { get; set; } = new(new Point(50, 150), AsdexDisplayContext.LIST_REPOSITION_SIZE, new Size(1300, 900));
    public int VectorLength { get; set; } = 5;
    public int ListsBrightness { get; set; } = 95;
    public int DcbBrightness { get; set; } = 95;
    public int DcbCharSize { get; set; } = 2;
    public int CoastSuspendCharSize { get; set; } = 2;
    public int PreviewAreaCharSize { get; set; } = 2;
    /// <summary>
    /// Init-only and empty by default, so a deserialized preference set with no windows still
    /// yields an empty list rather than null.
    /// </summary>
    public List<AsdexWindowSettings> Windows { get; init; } = [];
}
