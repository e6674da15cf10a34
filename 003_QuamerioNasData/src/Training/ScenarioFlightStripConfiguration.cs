/*
 * Places a list of aircraft ids into one rack of a facility bay; Rack defaults to zero.
 */
namespace Quamerio.Nas.Data.Training;

public class ScenarioFlightStripConfiguration
{
    public string Id { get; set; }
    public string FacilityId { get; set; }
    public string BayId { get; set; }
    public int Rack { get; set; }
    public List<string> AircraftIds { get; set; } = new();
}
