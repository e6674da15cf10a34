namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the ATPA alert cone setting of a preference set changes.
/// </summary>
public record StarsAtpaAlertConeChanged(bool DisplayAlertCones) : IScopedEvent;
