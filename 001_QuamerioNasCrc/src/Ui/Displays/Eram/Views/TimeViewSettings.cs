/*
 * Holds the time view's options. By default it is not opaque, sits at (20, 110) anchored top-left,
 * shows its border, has brightness 80 and font size 2.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class TimeViewSettings : ViewMenuSettingsBase
{
    public bool IsOpaque { get; set; }

    public override AnchoredLocation Location { get; set; } = new AnchoredLocation(new Point(20, 110), Anchor.TopLeft);

    public bool ShowBorder { get; set; } = true;

    public int Brightness { get; set; } = 80;

    public int FontSize { get; set; } = 2;
}
