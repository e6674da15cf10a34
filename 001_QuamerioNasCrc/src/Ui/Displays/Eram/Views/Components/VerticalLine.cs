/*
 * Draws a column of fixed minimum width as a quad over its content area, filled with the style's
 * foreground color. The outline color comes from the node's border. The outline width passed to
 * the engine is the border width, negated.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class VerticalLine : Column
{
    public VerticalLine(Style style, int width)
    {
        Style = style;
        MinWidth = new HorizontalMeasurement(width);
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        Location = location;

        if (Visibility != Visibility.Visible)
        {
            return;
        }

        engine.RenderQuad(
            ContentArea,
            zIndex + ZIndex,
            Style.ForegroundColor,
            Border.GetColor(false),
            -Border.Width
            );
    }
}
