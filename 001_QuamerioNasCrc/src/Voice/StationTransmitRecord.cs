namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// Who was last heard transmitting on a frequency, and when (UTC).
/// </summary>
public record StationTransmitRecord(string Callsign, DateTime Time);
