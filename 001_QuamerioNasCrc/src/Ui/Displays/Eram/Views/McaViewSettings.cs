/*
 * Holds ViewMca's adjustable settings with their starting values: its anchored screen position,
 * preview-area line count, width in characters, font size and brightness.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class McaViewSettings : ViewMenuSettingsBase
{
    public override AnchoredLocation Location { get; set; } = new(new Point(0, 1), Anchor.BottomLeft);

    public int PreviewAreaLines { get; set; } = 2;
    public int Width { get; set; } = 30;
    
    public int FontSize { get; set; } = 2;
    
    public int Brightness { get; set; } = 80;
}
