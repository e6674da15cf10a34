/*
 * Line element defaults; Style keeps the enum's zero value and Thickness starts at 1.
 */
namespace Quamerio.Nas.Data.VideoMaps;

public class LineDefaults : ElementDefaults
{
    public LineStyle Style { get; set; }
    public int Thickness { get; set; } = 1;
}
