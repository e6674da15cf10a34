/*
 * Named weather setup per ARTCC: a precipitation type, wind layers and raw METAR strings, with
 * both lists starting empty.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class TrainingWeather
{
    public string Id { get; set; }
    public string ArtccId { get; set; }
    public string Name { get; set; }
    public PrecipitationType Precipitation { get; set; }
    public List<TrainingWeatherWindLayer> WindLayers { get; set; } = new();
    public List<string> Metars { get; set; } = new();
}
