/*
 * Training settings for one airport: pattern and initial climb altitudes, aircraft sets, holds,
 * vector departures and custom approaches. All four lists start empty, and LastUpdatedAt holds the
 * default DateTime until set.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class TrainingAirport
{
    public string Id { get; set; }
    public string ArtccId { get; set; }
    /// <summary>
    /// A new airport defaults to a pattern altitude of 1000 and a pattern size of 0.5, while both
    /// initial altitudes stay at 0.
    /// </summary>
    public int PatternAltitude { get; set; } = 1000;
    public double PropInitialAltitude { get; set; }
    public double JetInitialAltitude { get; set; }
    public double PatternSize { get; set; } = 0.5;
    public DateTime LastUpdatedAt { get; set; }
    public List<TrainingAircraftSet> TrainingAircraftSets { get; set; } = new();
    public List<TrainingAirportHold> Holds { get; set; } = new();
    public List<TrainingAirportVectorDeparture> VectorDepartures { get; set; } = new();
    public List<TrainingAirportCustomApproach> CustomApproaches { get; set; } = new();
}
