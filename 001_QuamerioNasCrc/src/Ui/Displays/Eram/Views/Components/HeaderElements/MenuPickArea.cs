/*
 * A header cell labelled "M" that does not grow. It is at least two characters wide, forwards
 * picks to the action, and highlights its border under the cursor.
 */
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;

public class MenuPickArea : Header
{
    private const int MENU_PICK_AREA_MIN_CHAR_WIDTH = 2;

    public MenuPickArea(Style style, Style borderStyle, Style cursorEmphasisStyle, Action<bool> pickAction) : base(style, borderStyle, "M")
    {
        WidthGrow = 0;
        // A margin of -1 on a different side from the "X" and "-" cells.
        Margin = new Margin(0, -1, 0, 0);
        MinWidth = new HorizontalMeasurement(MENU_PICK_AREA_MIN_CHAR_WIDTH, style);
        PickAction = pickAction;
        Border.CursorEmphasisStyle = cursorEmphasisStyle;
    }
}
