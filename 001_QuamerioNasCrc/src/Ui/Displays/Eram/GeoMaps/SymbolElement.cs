/*
 * A single symbol at one geographic location, defaulting to the OtherWaypoints style and size 1.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;

public class SymbolElement : BaseElement
{
    public GeoPoint Location { get; set; }
    public SymbolStyle Style { get; set; } = SymbolStyle.OtherWaypoints;
    public int Size { get; set; } = 1;
}
