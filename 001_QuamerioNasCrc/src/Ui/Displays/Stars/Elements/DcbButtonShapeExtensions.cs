/*
 * Turns a button shape into a Size built from DcbButton's constants. Only the Weather shape
 * depends on the horizontal flag.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public static class DcbButtonShapeExtensions
{
    public static Size Size(this DcbButtonShape shape, bool horizontal)
    {
        // A horizontal weather button is WX_WIDTH_HORIZONTAL by FULL_HEIGHT, and a vertical one is
        // FULL_WIDTH by WX_HEIGHT_VERTICAL. Any other shape value throws ApplicationException.
        return shape switch
        {
            DcbButtonShape.HalfHeight => new Size(DcbButton.FULL_WIDTH, DcbButton.HALF_HEIGHT),
            DcbButtonShape.FullHeight => new Size(DcbButton.FULL_WIDTH, DcbButton.FULL_HEIGHT),
            DcbButtonShape.Weather => new Size(horizontal ? DcbButton.WX_WIDTH_HORIZONTAL : DcbButton.FULL_WIDTH, horizontal ? DcbButton.FULL_HEIGHT : DcbButton.WX_HEIGHT_VERTICAL),
            _ => throw new ApplicationException($"Unsupported {nameof(DcbButtonShape)} value: {shape}")
        };
    }
}
