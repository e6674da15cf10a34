namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the ATPA monitor cone setting of a preference set changes.
/// </summary>
public record StarsAtpaMonitorConeChanged(bool DisplayMonitorCones) : IScopedEvent;
