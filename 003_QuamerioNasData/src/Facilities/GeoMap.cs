/*
 * Geographic map definition with a name, two label lines, filter and BCG menus and the video map
 * IDs it references, plus public constants for fixed counts and size maxima.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class GeoMap
{
    /// <summary>
    /// Shared limits exposed as constants; nothing in this class checks lists or sizes against
    /// them.
    /// </summary>
    public const int FILTER_COUNT = 40;
    public const int BCG_COUNT = 40;
    public const int MAX_LINE_THICKNESS = 3;
    public const int MAX_SYMBOL_SIZE = 4;
    public const int MAX_TEXT_SIZE = 4;

    public string? Id { get; set; }

    public string? Name { get; set; }

    public string? LabelLine1 { get; set; }

    public string? LabelLine2 { get; set; }

    public List<FilterMenuItem> FilterMenu { get; set; } = [];

    public List<string> BcgMenu { get; set; } = [];

    public List<string> VideoMapIds { get; set; } = [];

}
