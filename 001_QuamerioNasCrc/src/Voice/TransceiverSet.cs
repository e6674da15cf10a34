using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Voice;

/// <summary>
/// The transceivers of one position on the voice switch, with its transmit/receive state. An
/// extension set adds transceivers to the primary frequency.
/// </summary>
public class TransceiverSet
{
    public TransceiverSet(TransceiverSetType type, string facilityId, Position position, List<Transceiver> transceivers)
    {
        Type = type;
        FacilityId = facilityId;
        Position = position;
        Transceivers = transceivers;
    }

    public TransceiverSetType Type { get; }
    public string FacilityId { get; }
    public Position Position { get; }
    public List<Transceiver> Transceivers { get; }

    public int Frequency => Position.Frequency;
    public bool IsPrimary => Type == TransceiverSetType.Primary;
    public bool IsSecondary => Type == TransceiverSetType.Secondary;
    public bool IsExtension => Type == TransceiverSetType.Extension;

    public bool IsTransmitEnabled { get; set; }
    public bool IsReceiveEnabled { get; set; }
    public bool IsOnSpeaker { get; set; }
    public bool IsCrossCoupled { get; set; }
    public bool IsCrossCoupledAcross { get; set; }
    public bool IsTransmitting { get; set; }
    public bool IsReceiving { get; set; }
}
