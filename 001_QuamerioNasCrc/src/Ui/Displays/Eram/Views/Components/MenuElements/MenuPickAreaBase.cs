/*
 * Common setup for menu pick areas. It sets a minimum width in characters of the base style, a -1
 * margin equal to the border width, and a one-unit border with a cursor-emphasis style.
 * InternalRender lifts a hovered area slightly above its siblings.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.MenuElements;

public abstract class MenuPickAreaBase : Row
{
    protected const int BORDER_WIDTH = 1;

    protected MenuPickAreaBase(int widthChars, Style baseStyle, Style borderStyle, Style cursorEmphasisStyle)
    {
        Style = baseStyle;
        // The width is in characters of the base style. For example, 8 gives eight character
        // widths.
        MinWidth = new HorizontalMeasurement(widthChars, Style, 0);
        Margin = new Margin(0, 0, -BORDER_WIDTH, 0);
        Border = new Border(BORDER_WIDTH, style: borderStyle, cursorEmphasisStyle: cursorEmphasisStyle);
    }

    public override void InternalRender(System.Drawing.Point location, Render.Engine.DisplayEngine engine, double zIndex)
    {
        // For example, with a parent z of 0.2 a hovered area draws at 0.201, and otherwise at 0.2.
        ZIndex = IsHovering ? 0.001 : 0;
        base.InternalRender(location, engine, zIndex + ZIndex);
    }
}
