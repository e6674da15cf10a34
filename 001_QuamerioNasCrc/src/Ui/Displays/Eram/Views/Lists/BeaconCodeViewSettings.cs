/*
 * Holds beacon code list options read by ViewBeaconCodeList, which lays out Lines by Columns codes
 * per page, 11 by 5 by default.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class BeaconCodeViewSettings : ViewListMenuSettingsBase {
    public bool ManuallySort { get; set; }

    public int Lines { get; set; } = 11;

    public int Columns { get; set; } = 5;

    public int FontSize { get; set; } = 2;

    public int Brightness { get; set; } = 80;
}
