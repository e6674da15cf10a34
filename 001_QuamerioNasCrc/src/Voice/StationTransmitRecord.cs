namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// Who was last heard transmitting on a frequency, and when (UTC); EndTime stays null while the
/// station is still transmitting.
/// </summary>
public record StationTransmitRecord(string Callsign, DateTime Time)
{
    public DateTime? EndTime { get; set; }
    public bool IsTransmitting => EndTime == null;
}
