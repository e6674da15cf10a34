/*
 * Waypoint for a custom approach; Location defaults to GeoPoint.Zero, and altitude and speed are
 * optional.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class TrainingAirportCustomWaypoint
{
    public string Id { get; set; }
    public string Name { get; set; }
    public GeoPoint Location { get; set; } = GeoPoint.Zero;
    public int? Altitude { get; set; }
    public int? Speed { get; set; }
}
