/*
 * Wind at one altitude in whole numbers; Gusts is null when the layer has no gusts.
 */
namespace Quamerio.Nas.Data.Training;

public class TrainingWeatherWindLayer
{
    public string Id { get; set; }
    public int Altitude { get; set; }
    public int Direction { get; set; }
    public int Speed { get; set; }
    public int? Gusts { get; set; }
}
