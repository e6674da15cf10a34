/*
 * Models one scripted scenario aircraft: its identity, transponder mode, how and where it starts,
 * its flight plan, preset commands and automatic tracking settings. These classes hold data only;
 * nothing here checks consistency between their fields.
 */
using System.ComponentModel.DataAnnotations;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Training;

public class ScenarioAircraft
{
    public string Id { get; set; }
    public string AircraftId { get; set; }
    public string AircraftType { get; set; }
    public TransponderMode TransponderMode { get; set; }
    public ScenarioAircraftStartingConditions StartingConditions { get; set; }
    public bool OnAltitudeProfile { get; set; }
    public ScenarioAircraftFlightPlan Flightplan { get; set; }
    public List<ScenarioTrigger> PresetCommands { get; set; } = new();
    /// <summary>
    /// Nullable, so an aircraft can have no spawn delay; the unit is not fixed by this code.
    /// </summary>
    public int? SpawnDelay { get; set; }
    public string AirportId { get; set; }
    public string ExpectedApproach { get; set; }
    public Difficulty Difficulty { get; set; }
    /// <summary>
    /// Uses the same configuration type as the aircraft generator's AutoTrackConfiguration.
    /// </summary>
    public ScenarioAircraftAutoTrackConfiguration AutoTrackConditions { get; set; }
}

/// <summary>
/// Altitudes are kept as strings here and are not parsed by this class.
/// </summary>
public class ScenarioAircraftAutoTrackConfiguration
{
    public string PositionId { get; set; }
    public int? HandoffDelay { get; set; }
    public string ScratchPad { get; set; }
    public string InterimAltitude { get; set; }
    public string ClearedAltitude { get; set; }
}

/// <summary>
/// AircraftType exists both here and on ScenarioAircraft; the two are separate properties and
/// nothing in these classes keeps them in step.
/// </summary>
public class ScenarioAircraftFlightPlan
{
    public FlightRules Rules { get; set; }
    public string Departure { get; set; }
    public string Destination { get; set; }
    public int CruiseAltitude { get; set; }
    public int CruiseSpeed { get; set; }
    public string Route { get; set; }
    public string Remarks { get; set; }
    public string AircraftType { get; set; }
}
