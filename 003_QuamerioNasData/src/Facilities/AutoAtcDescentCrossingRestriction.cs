/*
 * Descent restriction at a named crossing fix; the speed constraint is optional, while the
 * altitude constraint starts as a new default instance.
 */
namespace Quamerio.Nas.Data.Facilities;

public class AutoAtcDescentCrossingRestriction
{
    public string? CrossingFix { get; set; }

    public string? CrossingFixName { get; set; } = null;

    public SpeedConstraint? SpeedConstraint { get; set; }

    public AltitudeConstraint AltitudeConstraint { get; set; } = new();

    public AltimeterStation? AltimeterStation { get; set; }
}
