/*
 * Holds the SAAB SAID state saved as one preference set, serialised with Newtonsoft.Json. The Id
 * string carries both the operating initials and the slot index; two ignored properties split them
 * back out, so only Id is stored. The windows list holds the main window's settings first and then
 * the insets.
 */
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;

/// <summary>
/// The SAAB SAID display state that is stored as a preference set. The id is the operating
/// initials followed by a two-digit index.
/// </summary>
public class PrefSet
{
    public string? Id { get; set; }

    /// <summary>
    /// Parses the last two characters, so "AB07" gives 7. It is null when Id is null and is
    /// derived, not saved.
    /// </summary>
    [JsonIgnore]
    public int? Index => Id is null ? null : int.Parse(Id[^2..]);

    /// <summary>
    /// Everything before the last two characters, so "AB07" gives "AB".
    /// </summary>
    [JsonIgnore]
    public string? OperatingInitials => Id?[..^2];

    public string? Title { get; set; }
    public DcbPosition DcbPosition { get; set; }
    public bool ShowCoastList { get; set; } = true;
    /// <summary>
    /// The coast list and the preview area differ only in the default point passed; they use the
    /// same reposition size and the same Size.
    /// </summary>
    public RelativeLocation CoastListLocation { get; set; } = new(new Point(1000, 150), SaabSaidDisplayContext.LIST_REPOSITION_SIZE, new Size(1300, 900));
    public RelativeLocation PreviewAreaLocation { get; set; } = new(new Point(50, 150), SaabSaidDisplayContext.LIST_REPOSITION_SIZE, new Size(1300, 900));
    public bool ShowAircraftTypeInDb { get; set; } = true;
    public bool ShowAltitudeInDb { get; set; }
    public bool ShowSensorsInDb { get; set; }
    public bool ShowAircraftCategoryInDb { get; set; }
    public bool ShowVelocityInDb { get; set; }
    public bool ShowFixInDb { get; set; } = true;
    public bool ShowScratchpadsInDb { get; set; } = true;
    public int VectorLength { get; set; } = 5;
    public int ListsBrightness { get; set; } = 95;
    public int DcbBrightness { get; set; } = 95;
    public int DcbCharSize { get; set; } = 2;
    public int CoastSuspendCharSize { get; set; } = 2;
    public int PreviewAreaCharSize { get; set; } = 2;
    /// <summary>
    /// Init-only, so the list object cannot be replaced after construction, but its contents can
    /// change.
    /// </summary>
    public List<SaabSaidWindowSettings> Windows { get; init; } = [];
}
