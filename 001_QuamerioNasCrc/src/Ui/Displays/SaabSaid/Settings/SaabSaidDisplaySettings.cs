/*
 * Holds a Saab display's persisted options, saved bookmarks and active preference set, with
 * defaults such as a shown DCB, hidden status text placed at the top, and operating initials
 * "000".
 */
using System.Collections.Generic;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// Serializable settings for a Saab display
/// </summary>
public class SaabSaidDisplaySettings : FacilitySpecificDisplaySettings
{
    public override DisplayType DisplayType => DisplayType.SaabSaid;

    public bool DisableMousePanZoom { get; set; }
    public bool NightMode { get; set; } = false;
    public bool DcbOff { get; set; } = false;
    public bool ShowDcb { get; set; } = true;
    public int StatusTextFontSize { get; set; } = 2;
    public bool ShowStatusText { get; set; } = false;
    public bool StatusTextAtTop { get; set; } = true;
    public bool ShowFullMetar { get; set; } = false;
    public string OperatingInitials { get; set; } = "000";
    /// <summary>
    /// The list is get-only, so bookmarks are added and removed in place rather than replaced.
    /// </summary>
    public List<SaabSaidDisplayBookmark> Bookmarks { get; } = new();
    public PrefSet CurrentPrefSet { get; set; } = new();
}
