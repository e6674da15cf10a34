/*
 * Contract for the voice layer used by the rest of the client. It exposes transceiver sets and
 * transmit history, lists audio APIs and devices, reacts to audio and settings changes, and edits
 * or toggles transceiver sets; deletion and the toggles return a Task.
 */
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Voice;

public interface IVoiceManager
{
    List<TransceiverSet> TransceiverSets { get; }
    /// <summary>
    /// Each int key holds a list of StationTransmitRecord entries, and the implementation decides
    /// what the key stands for.
    /// </summary>
    Dictionary<int, List<StationTransmitRecord>> StationTransmitHistory { get; }
    bool IsVoiceConnected { get; }
    bool IsAnyFrequencyTransmitEnabled { get; }

    void OverrideServerUrl(string url);

    List<AudioApi> GetAudioApis();

    List<AudioDevice> GetInputDevices();

    List<AudioDevice> GetOutputDevices();

    double GetInputVu();

    void HandleMicTestStarted();

    void HandleMicTestStopped();

    void HandleAudioApiChanged();

    void HandleAudioDevicesChanged();

    void HandleHeadsetGainChanged();

    void HandleSpeakerGainChanged();

    void HandleDisableAudioEffectsSettingChanged();

    void ExtendPrimaryFrequency(string facilityId, Position position);

    void AddSecondaryFrequency(string facilityId, Position position);

    Task DeleteTransceiverSet(TransceiverSet transceiverSet);

    Task ToggleTransmitEnabled(TransceiverSet transceiverSet);

    Task ToggleReceiveEnabled(TransceiverSet transceiverSet);

    Task ToggleOnSpeaker(TransceiverSet transceiverSet);

    Task ToggleCrossCouple(TransceiverSet transceiverSet);

    Task ToggleCrossCoupleAcross(TransceiverSet transceiverSet);

    /// <summary>
    /// The flag gives the key state directly, true while down and false on release.
    /// </summary>
    void SetPtt(bool down);
}
