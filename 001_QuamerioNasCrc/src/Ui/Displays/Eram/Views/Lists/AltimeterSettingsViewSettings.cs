/*
 * Holds altimeter settings list options: a manual-sort flag, tear-offs shown by default, and
 * defaults of five lines, one column, font size 2 and brightness 80.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class AltimeterSettingsViewSettings : ViewListMenuSettingsBase {
    public bool ManuallySort { get; set; }

    public bool ShowTearoffs { get; set; } = true;

    public int Lines { get; set; } = 5;

    public int Columns { get; set; } = 1;

    public int FontSize { get; set; } = 2;

    public int Brightness { get; set; } = 80;
}
