/*
 * Creates a TransceiverSetViewModel for a given TransceiverSet.
 */
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public interface ITransceiverSetViewModelFactory
{
    TransceiverSetViewModel Create(TransceiverSet transceiverSet);
}
