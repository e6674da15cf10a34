/*
 * Draws a single bordered up or down arrow glyph that is at least 1.5 characters wide and grows to
 * the available height. The isUp flag picks both the glyph and the alignment: up aligns to the top
 * and down to the bottom. The cursor style goes to the border.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.ToolbarElements;

public class MoveUpDownPickArea : Row
{
    private const int BORDER_WIDTH = 1;
    
    private const double WIDTH_CHARS = 1.5;

    public MoveUpDownPickArea(bool isUp, Style style, Style borderStyle, Style cursorStyle)
    {
        Style = style;

        var text = new Text(isUp ? EramChar.UpArrowWithBox.ToCharString() : EramChar.DownArrowWithBox.ToCharString(), style);
        Children.Add(text);
        Border = new Border(BORDER_WIDTH, borderStyle, cursorStyle);
        HeightGrow = 1;
        MinWidth = new HorizontalMeasurement(WIDTH_CHARS, style);
        HorizontalAlignment = HorizontalAlignment.Center;
        VerticalAlignment = isUp ? VerticalAlignment.Top : VerticalAlignment.Bottom;
    }
}
