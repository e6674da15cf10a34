/*
 * Settings for generating arrival traffic to a runway, with optional distance and time limits and
 * intervals. Only InitialDistance is non-nullable; every other limit may be absent, and the
 * randomization flags default to false.
 */
namespace Quamerio.Nas.Data.Training;

public class ScenarioAircraftGenerator
{
    public string Id { get; set; }
    public string Runway { get; set; }
    /// <summary>
    /// New generators default to a jet in the Large weight category.
    /// </summary>
    public EngineType EngineType { get; set; } = EngineType.Jet;
    public WeightCategory WeightCategory { get; set; } = WeightCategory.Large;
    public double InitialDistance { get; set; }
    public double? MaxDistance { get; set; }
    public double? IntervalDistance { get; set; }
    public int? StartTimeOffset { get; set; }
    public int? MaxTime { get; set; }
    public int? IntervalTime { get; set; }
    public bool RandomizeInterval { get; set; }
    public bool RandomizeWeightCategory { get; set; }
    public ScenarioAircraftAutoTrackConfiguration AutoTrackConfiguration { get; set; }
}
