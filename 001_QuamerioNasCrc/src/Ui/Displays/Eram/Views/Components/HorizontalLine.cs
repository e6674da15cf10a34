/*
 * A Row drawn as one quad filled with the style's foreground color. The constructor's width
 * argument becomes MinHeight, which sets the line's thickness.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class HorizontalLine : Row
{
    public HorizontalLine(Style style, int width)
    {
        Style = style;
        MinHeight = new VerticalMeasurement(width);
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        // Location is set even when the line is not visible. No background or children are drawn,
        // only the content area.
        Location = location;
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        engine.RenderQuad(ContentArea, zIndex + ZIndex, Style.ForegroundColor, Border.GetColor(false), -Border.Width, 0, false);
    }
}
