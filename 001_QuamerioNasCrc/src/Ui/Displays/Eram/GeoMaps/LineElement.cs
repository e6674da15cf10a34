/*
 * A polyline of geographic points with a line style and a thickness that defaults to 1.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;

public class LineElement : BaseElement
{
    public LineStyle Style { get; set; }
    public List<GeoPoint> Points { get; } = [];
    public int Thickness { get; set; } = 1;
}
