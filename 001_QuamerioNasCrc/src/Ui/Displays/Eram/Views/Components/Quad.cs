/*
 * A fixed-size filled rectangle. The constructor's width and height become MinWidth and MinHeight,
 * and InternalRender fills the content area with the style's foreground color. Children are
 * measured but never drawn.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class Quad : Node
{
    public Quad(Style style, int width, int height)
    {
        Style = style;
        MinWidth = new HorizontalMeasurement(width);
        MinHeight = new VerticalMeasurement(height);
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        Location = location;
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        engine.RenderQuad(ContentArea, zIndex + ZIndex, Style.ForegroundColor, Border.GetColor(false), -Border.Width, 0, false);
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);
        // The size comes only from the minimums, not from the children. Both minimums are set in
        // the constructor.
        CalculateSize(MinWidth.Value, MinHeight.Value);
    }
}
