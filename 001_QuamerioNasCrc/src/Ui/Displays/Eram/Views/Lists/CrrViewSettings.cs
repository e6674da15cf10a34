/*
 * Default settings for a list view: 5 lines, font size 2, brightness 80, list layout and Blue as
 * the selected color.
 */
using System.Collections.Generic;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public class CrrViewSettings : ViewListMenuSettingsBase
{
    public int Lines { get; set; } = 5;
    public int FontSize { get; set; } = 2;
    public int Brightness { get; set; } = 80;
    // true is list, false is column
    public bool ViewList { get; set; } = true;
    public CrrColor SelectedColor { get; set; } = CrrColor.Blue;

    /// <summary>
    /// Eight colors, including Any, each start at brightness 90.
    /// </summary>
    public Dictionary<CrrColor, int> ColorBrightness { get; set; } = new()
    {
        { CrrColor.Green, 90 },
        { CrrColor.Coral, 90 },
        { CrrColor.White, 90 },
        { CrrColor.Blue, 90 },
        { CrrColor.Yellow, 90 },
        { CrrColor.Red, 90 },
        { CrrColor.Olive, 90 },
        { CrrColor.Any, 90 },
    };
}
