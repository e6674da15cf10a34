/*
 * Metadata for one video map: names, source file, tags, update time and STARS display settings.
 * Tags starts empty; the STARS flags are false and LastUpdatedAt holds the default DateTime until
 * set.
 */
using System.ComponentModel.DataAnnotations;

namespace Quamerio.Nas.Data.VideoMaps;

public class VideoMap
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
    public string SourceFileName { get; set; }
    public List<string> Tags { get; set; } = new();
    public DateTime LastUpdatedAt { get; set; }
    public StarsMapBrightnessCategory StarsBrightnessCategory { get; set; }
    /// <summary>
    /// Nullable, so a map can exist without any STARS id.
    /// </summary>
    public int? StarsId { get; set; }
    public bool StarsAlwaysVisible { get; set; }
    public bool TdmOnly { get; set; }
}
