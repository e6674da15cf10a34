/*
 * Descend-via settings: a STAR name, a crossing line of GeoPoints (empty by default) and an
 * optional altimeter station.
 */
using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class AutoAtcDescendVia
{
    public string? StarName { get; set; }

    public List<GeoPoint> CrossingLine { get; set; } = [];

    public AltimeterStation? AltimeterStation { get; set; }
}
