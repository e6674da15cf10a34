/*
 * Weighted airline entry with its aircraft type codes; nothing here constrains the Weight value.
 */
namespace Quamerio.Nas.Data.Training;

public class TrainingAircraftSet
{
    public string Id { get; set; }
    public string AirlineIcaoCode { get; set; }
    public List<string> AircraftTypeCodes { get; set; } = new();
    public int Weight { get; set; }
}
