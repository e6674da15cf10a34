/*
 * Descent restriction tied to a crossing line of GeoPoints rather than a fix; the altitude
 * constraint starts as a new instance, not null.
 */
using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class AutoAtcDescentRestriction
{
    public List<GeoPoint> CrossingLine { get; set; } = [];

    public SpeedConstraint? SpeedConstraint { get; set; }

    public AltitudeConstraint AltitudeConstraint { get; set; } = new();

    public AltimeterStation? AltimeterStation { get; set; }
}
