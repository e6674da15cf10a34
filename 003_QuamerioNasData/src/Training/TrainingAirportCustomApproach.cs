/*
 * Named custom approach tied to a runway id, with an initially empty waypoint list.
 */
namespace Quamerio.Nas.Data.Training;

public class TrainingAirportCustomApproach
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string RunwayId { get; set; }
    public List<TrainingAirportCustomWaypoint> Waypoints { get; set; } = new();
}
