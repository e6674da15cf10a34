/*
 * A header cell labelled "-" that does not grow. It is at least two characters wide, forwards
 * picks to the action, and highlights its border under the cursor.
 */
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;

public class SuppressPickArea : Header
{
    private const int SUPPRESS_PICK_AREA_MIN_CHAR_WIDTH = 2;

    public SuppressPickArea(Style style, Style borderStyle, Style cursorEmphasisStyle, Action<bool> pickAction) : base(style, borderStyle, "-")
    {
        WidthGrow = 0;
        // A margin of -1 on the same side as the close cell.
        Margin = new Margin(0, 0, 0, -1);
        MinWidth = new HorizontalMeasurement(SUPPRESS_PICK_AREA_MIN_CHAR_WIDTH, style);
        PickAction = pickAction;
        Border.CursorEmphasisStyle = cursorEmphasisStyle;
    }
}
