/*
 * Text element defaults; Size starts at 1, both offsets at 0, and Underline and Opaque are false.
 */
namespace Quamerio.Nas.Data.VideoMaps;

public class TextDefaults : ElementDefaults
{
    public bool Underline { get; set; }
    public bool Opaque { get; set; }
    public int Size { get; set; } = 1;
    public int XOffset { get; set; }
    public int YOffset { get; set; }
}
