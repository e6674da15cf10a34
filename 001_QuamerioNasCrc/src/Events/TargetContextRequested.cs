using Quamerio.Nas.Crc.CommandProcessing;

namespace Quamerio.Nas.Crc.Events;

// NOTE: intentionally not a record since Context is a mutable property to smuggle output
public class TargetContextRequested(string aircraftId) : IGlobalEvent
{
    public string AircraftId { get; } = aircraftId;
    /// <summary>
    /// Starts as null; a handler may assign it, and the sender reads it back after publishing.
    /// </summary>
    public TargetContext? Context { get; set; }
}
