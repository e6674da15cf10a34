/*
 * Keeps the voice switch rows in step with the voice manager. The constructor builds a row for
 * every transceiver set already present, and the event handlers then add, remove or refresh rows
 * as the voice manager reports changes. The event bus registration happens in the base constructor
 * and is undone in Dispose, which the hosting ToolWindow calls when it closes. The two dialog
 * commands need SetDialogOwner to have been called before they run.
 */
using System.Collections.ObjectModel;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

/// <summary>
/// One row per transceiver set of the voice manager, in set type order, kept in step with the
/// voice manager's events.
/// </summary>
public class VoiceSwitchViewModel : ToolWindowViewModel, IDisposable
{
    private readonly IVoiceManager mVoiceManager;
    private readonly ITransceiverSetViewModelFactory mTransceiverSetViewModelFactory;
    /// <summary>
    /// Set after construction by the hosting window, so it is null until then.
    /// </summary>
    private IDialogOwner? mDialogOwner;

    public VoiceSwitchViewModel(ISessionManager sessionManager, GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService, IClientSessionDialogService clientSessionDialogService, ICommandBus commandBus,
        INetworkClient networkClient, IProfileRepository profileRepository, ILayoutManager layoutManager,
        IVoiceManager voiceManager, ITransceiverSetViewModelFactory transceiverSetViewModelFactory)
        : base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService, commandBus, networkClient,
            profileRepository, layoutManager)
    {
        mVoiceManager = voiceManager;
        mTransceiverSetViewModelFactory = transceiverSetViewModelFactory;
        // The null-forgiving operator means executing either command before SetDialogOwner passes
        // a null owner to the dialog service.
        ExtendPrimaryFrequencyCommand = new RelayCommand(() => mClientSessionDialogService.ShowAddTransceiverSetDialog(true, mDialogOwner!));
        AddSecondaryFrequencyCommand = new RelayCommand(() => mClientSessionDialogService.ShowAddTransceiverSetDialog(false, mDialogOwner!));
        // Each set goes through Add, so the starting rows come out sorted in the same way as rows
        // added later.
        foreach (var transceiverSet in mVoiceManager.TransceiverSets)
        {
            Add(transceiverSet);
        }
    }

    public override string Title => "Voice Switch";
    public override bool IsMaximizable => false;
    public override double MinWidth => 300;

    public ObservableCollection<TransceiverSetViewModel> TransceiverSets { get; } = [];
    public IRelayCommand ExtendPrimaryFrequencyCommand { get; }
    public IRelayCommand AddSecondaryFrequencyCommand { get; }

    public void SetDialogOwner(IDialogOwner dialogOwner) => mDialogOwner = dialogOwner;

    public void HandleEvent(TransceiverSetAdded evt) => Add(evt.TransceiverSet);

    public void HandleEvent(TransceiverSetDeleted evt)
    {
        // Rows are matched on the TransceiverSet instance they wrap, which is a reference
        // comparison for this class.
        var row = TransceiverSets.FirstOrDefault(t => t.TransceiverSet == evt.TransceiverSet);
        if (row != null)
        {
            // A delete for a set with no row is ignored.
            TransceiverSets.Remove(row);
        }
    }

    public void HandleEvent(TransceiverSetStateChanged evt)
    {
        // Only the affected row re-reads its state; an event for an unknown set does nothing.
        TransceiverSets.FirstOrDefault(t => t.TransceiverSet == evt.TransceiverSet)?.Refresh();
    }

    private void Add(TransceiverSet transceiverSet)
    {
        var row = mTransceiverSetViewModelFactory.Create(transceiverSet);
        // Counts the leading rows whose SortOrder is not above the new row's, so a tie goes after
        // the existing equal rows. For example, with orders 0,1,1,2 and a new 1, three rows are
        // counted and the new row goes in at index 3.
        var index = TransceiverSets.TakeWhile(t => t.SortOrder <= row.SortOrder).Count();
        TransceiverSets.Insert(index, row);
    }

    public void Dispose()
    {
        // The base constructor registered this object; without unregistering, the bus would keep
        // delivering events to a closed window's rows.
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
