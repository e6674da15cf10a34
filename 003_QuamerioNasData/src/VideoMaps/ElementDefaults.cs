/*
 * Abstract base for video map element defaults; Bcg starts at 1 and Filters starts empty.
 */
namespace Quamerio.Nas.Data.VideoMaps;

public abstract class ElementDefaults
{
    public int Bcg { get; set; } = 1;
    public List<int> Filters { get; set; } = new();
}
