using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

/// <summary>
/// Saved settings of one ASDE-X display; window layout and brightness live in the current pref set.
/// </summary>
public class AsdexDisplaySettings : FacilitySpecificDisplaySettings
{
    public override DisplayType DisplayType => DisplayType.Asdex;

    public bool DisableMousePanZoom { get; set; }
    public bool NightMode { get; set; }
    public bool DcbOff { get; set; }
    public bool ShowDcb { get; set; } = true;
    public int StatusTextFontSize { get; set; } = 2;
    public bool ShowStatusText { get; set; }
    public bool StatusTextAtTop { get; set; } = true;
    public bool ShowFullMetar { get; set; }
    public string OperatingInitials { get; set; } = "000";
    public int Volume { get; set; } = 50;
    public List<string> ActivePositionIds { get; } = [];
    public PrefSet CurrentPrefSet { get; set; } = new();
}
