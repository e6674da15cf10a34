/*
 * ATC position in a scenario; AutoConnect defaults to true and the auto-track airport list starts
 * empty.
 */
namespace Quamerio.Nas.Data.Training;

public class ScenarioAtc
{
    public string Id { get; set; }
    public string ArtccId { get; set; }
    public string FacilityId { get; set; }
    public string PositionId { get; set; }
    public bool AutoConnect { get; set; } = true;
    public List<string> AutoTrackAirportIds { get; set; } = new();
}
