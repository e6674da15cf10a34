/*
 * Wraps one TransceiverSet as a bindable voice-switch row: read-only labels are computed straight
 * from the set, and the five FeatureState properties are snapshots that change only when Refresh
 * runs. The commands pass the wrapped set to IVoiceManager and nothing more. Whoever changes the
 * set must call Refresh so the bound state properties update.
 */
using System.ComponentModel;
using PropertyChanged;
using Serilog;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public class TransceiverSetViewModel : INotifyPropertyChanged
{
    private readonly IVoiceManager mVoiceManager;

    public TransceiverSetViewModel(TransceiverSet transceiverSet, IVoiceManager voiceManager)
    {
        TransceiverSet = transceiverSet;
        mVoiceManager = voiceManager;

        // Each command only forwards the wrapped set to the voice manager and never updates this
        // view model, so the shown states stay stale until Refresh is called.
        ToggleTransmitEnabledCommand = new AsyncCommand(async () => { await mVoiceManager.ToggleTransmitEnabled(TransceiverSet); });
        ToggleReceiveEnabledCommand = new AsyncCommand(async () => { await mVoiceManager.ToggleReceiveEnabled(TransceiverSet); });
        ToggleOnSpeakerCommand = new AsyncCommand(async () => { await mVoiceManager.ToggleOnSpeaker(TransceiverSet); });
        ToggleCrossCoupleCommand = new AsyncCommand(async () => { await mVoiceManager.ToggleCrossCouple(TransceiverSet); });
        ToggleCrossCoupleAcrossCommand = new AsyncCommand(async () => { await mVoiceManager.ToggleCrossCoupleAcross(TransceiverSet); });
        DeleteCommand = new AsyncCommand(async () => { await mVoiceManager.DeleteTransceiverSet(TransceiverSet); });

        // Called here so the state properties hold real values before the view first binds to
        // them.
        Refresh();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public TransceiverSet TransceiverSet { get; }
    public string PositionId => TransceiverSet.Position.Id;
    public bool IsExtension => TransceiverSet.IsExtension;
    /// <summary>
    /// The primary set of a position can't be deleted; every other set can.
    /// </summary>
    public bool IsDeletable => !TransceiverSet.IsPrimary;
    /// <summary>
    /// Extension sets show the fixed text "Extension:" instead of a formatted frequency.
    /// </summary>
    public string FrequencyLabel => !TransceiverSet.IsExtension ? FrequencyFormatter.Format(TransceiverSet.Position.Frequency) : "Extension:";
    public string PositionLabel => TransceiverSet.FacilityId + " - " + TransceiverSet.Position.Name;
    /// <summary>
    /// Sorting uses the numeric value of the set's Type enum, so rows follow the enum's declaration
    /// order.
    /// </summary>
    public int SortOrder => (int)TransceiverSet.Type;

    [DependsOn(nameof(TransceiverSet))]
    public FeatureState TransmitState { get; private set; }

    [DependsOn(nameof(TransceiverSet))]
    public FeatureState ReceiveState { get; private set; }

    [DependsOn(nameof(TransceiverSet))]
    public FeatureState SpeakerState { get; private set; }

    [DependsOn(nameof(TransceiverSet))]
    public FeatureState CrossCoupleState { get; private set; }

    [DependsOn(nameof(TransceiverSet))]
    public FeatureState CrossCoupleAcrossState { get; private set; }

    public IAsyncCommand ToggleTransmitEnabledCommand { get; }
    public IAsyncCommand ToggleReceiveEnabledCommand { get; }
    public IAsyncCommand ToggleOnSpeakerCommand { get; }
    public IAsyncCommand ToggleCrossCoupleCommand { get; }
    public IAsyncCommand ToggleCrossCoupleAcrossCommand { get; }
    public IAsyncCommand DeleteCommand { get; }

    /// <summary>
    /// Refreshes the computed properties for this class.
    /// This should be called when the transceiver set is changed.
    /// </summary>
    public void Refresh()
    {
        var tenFeature = TransceiverSet.IsTransmitEnabled ? FeatureState.On : FeatureState.Off;
        var reFeature = TransceiverSet.IsReceiveEnabled ? FeatureState.On : FeatureState.Off;

        // Live transmission outranks the enabled flag and shows Active; otherwise the state is On
        // or Off from IsTransmitEnabled.
        TransmitState = TransceiverSet.IsTransmitting ? FeatureState.Active : tenFeature;
        // Receive is Active only while receiving and not transmitting; for example, a set that is
        // receiving during a transmission falls back to On or Off from IsReceiveEnabled.
        ReceiveState = TransceiverSet.IsReceiving && !TransceiverSet.IsTransmitting ? FeatureState.Active : reFeature;
        SpeakerState = TransceiverSet.IsOnSpeaker ? FeatureState.On : FeatureState.Off;
        CrossCoupleState = TransceiverSet.IsCrossCoupled ? FeatureState.On : FeatureState.Off;
        CrossCoupleAcrossState = TransceiverSet.IsCrossCoupledAcross ? FeatureState.On : FeatureState.Off;
    }
}
