/*
 * A header cell labelled "X" that does not grow. It is at least two characters wide, forwards
 * picks to the given action, and has its border highlighted under the cursor.
 */
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;

public class ClosePickArea : Header
{
    private const int CLOSE_PICK_AREA_MIN_CHAR_WIDTH = 2;

    public ClosePickArea(Style style, Style borderStyle, Style cursorEmphasisStyle, Action<bool> pickAction) : base(style, borderStyle, "X")
    {
        WidthGrow = 0;
        // A margin of -1 on one side, equal to the header's border width.
        Margin = new Margin(0, 0, 0, -1);
        MinWidth = new HorizontalMeasurement(CLOSE_PICK_AREA_MIN_CHAR_WIDTH, style);
        PickAction = pickAction;
        Border.CursorEmphasisStyle = cursorEmphasisStyle;
    }
}
