/*
 * Starting state of a scenario aircraft; Type picks the kind of start, and the position, speed and
 * altitude fields are nullable or strings, with nothing here enforcing which belong to which Type.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class ScenarioAircraftStartingConditions
{
    public ScenarioAircraftStartingConditionsType Type { get; set; }
    public GeoPoint Coordinates { get; set; }
    public string Parking { get; set; }
    public string Fix { get; set; }
    public string Runway { get; set; }
    public int? DistanceFromRunway { get; set; }
    public double? FinalApproachCourseOffset { get; set; }
    public int? Altitude { get; set; }
    public int? Speed { get; set; }
    public double? Mach { get; set; }
    public int? Heading { get; set; }
    public string NavigationPath { get; set; }
}
