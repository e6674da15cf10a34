/*
 * Draws a filled triangle over its content area, sized by the width and height given at
 * construction. Calculate forces the node to exactly those minimum sizes after the base layout.
 * Render fills with the style's background color when the flag is set and with its foreground
 * color otherwise.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class Triangle : Node
{
    private readonly bool mUseBackgroundColor;

    public Triangle(Style style, int width, int height, bool useBackgroundColor = false)
    {
        Style = style;
        MinWidth = new HorizontalMeasurement(width);
        MinHeight = new VerticalMeasurement(height);
        mUseBackgroundColor = useBackgroundColor;
    }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        Location = location;
        
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        engine.RenderTriangle(
            ContentArea, 
            zIndex + ZIndex, 
            mUseBackgroundColor ? Style.BackgroundColor : Style.ForegroundColor
            );
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);
        // The null-forgiving reads rely on the constructor having set both minimums.
        CalculateSize(MinWidth!.Value, MinHeight!.Value);
    }
}
