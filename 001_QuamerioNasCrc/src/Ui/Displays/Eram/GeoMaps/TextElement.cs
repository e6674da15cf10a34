/*
 * One or more text lines anchored at a geographic location, with pixel offsets, a size defaulting
 * to 1, and underline and opaque flags.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.GeoMaps;

public class TextElement : BaseElement
{
    public bool Underline { get; set; }
    public bool Opaque { get; set; }
    public int XOffset { get; set; }
    public int YOffset { get; set; }
    public GeoPoint Location { get; set; }
    public int Size { get; set; } = 1;
    public List<string> Lines { get; set; } = [];
}
