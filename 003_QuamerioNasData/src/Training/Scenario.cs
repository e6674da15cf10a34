/*
 * Mutable root of a training scenario: string ids for the ARTCC, primary airport and student
 * position, plus child lists of triggers, generators, aircraft, ATC positions and strip layouts.
 * Every list starts empty, so callers can add items without null checks; the scalar strings stay
 * null until set.
 */
using System.ComponentModel.DataAnnotations;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class Scenario
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string ArtccId { get; set; }
    public string PrimaryAirportId { get; set; }
    public string PrimaryApproach { get; set; }
    public string StudentPositionId { get; set; }
    public AutoDeleteMode AutoDeleteMode { get; set; }
    public List<ScenarioTrigger> InitializationTriggers { get; set; } = new();
    public List<ScenarioAircraftGenerator> AircraftGenerators { get; set; } = new();
    public List<ScenarioAircraft> Aircraft { get; set; } = new();
    public List<ScenarioAtc> Atc { get; set; } = new();
    public List<ScenarioFlightStripConfiguration> FlightStripConfigurations { get; set; } = new();
    /// <summary>
    /// Nullable, so a scenario may carry no rating value at all.
    /// </summary>
    public NetworkRating? MinimumRating { get; set; }
}
