/*
 * Maps a line style to a 16-bit stipple pattern and a repeat factor that are used together. The
 * three dashed styles listed get their own pattern with factor 2, and every other style gets
 * 0xFFFF with factor 1.
 */
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Extensions;

public static class LineStyleExtensions
{
    public static ushort GetStipplePattern(this LineStyle style)
    {
        return style switch
        {
            LineStyle.ShortDashed => 0xFF,
            LineStyle.LongDashed => 0xF0F,
            LineStyle.LongDashShortDash => 0xFE38,
            _ => 0xFFFF
        };
    }

    public static int GetStippleFactor(this LineStyle style)
    {
        return style switch
        {
            LineStyle.ShortDashed => 2,
            LineStyle.LongDashed => 2,
            LineStyle.LongDashShortDash => 2,
            _ => 1
        };
    }
}
