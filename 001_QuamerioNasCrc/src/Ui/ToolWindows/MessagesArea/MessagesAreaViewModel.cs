/*
 * Drives the messages area window as a set of tabs: a main tab created first, an optional notes
 * tab kept right after it, and one chat tab per callsign appended at the end. Event handlers turn
 * incoming and outgoing traffic into typed lines of text. Messages this user sends usually select
 * the tab they land in, while received ones only flag their tab as waiting if it is not already
 * selected. All selection goes through SelectTab, which syncs each tab's IsSelected flag, clears
 * the waiting flag and refreshes the commands that depend on the selection; adding or removing
 * tabs refreshes the next/previous commands. The window title is rebuilt from connection and
 * session state whenever those change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.OpenPositions;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Formatting;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Ui.Windows;
using RequestControllerInfoCommand = Quamerio.Nas.Crc.Commands.RequestControllerInfo.Command;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

/// <summary>
/// Each HandleEvent overload handles one event type, and Dispose removes the instance from the
/// event bus.
/// </summary>
public class MessagesAreaViewModel : ToolWindowViewModel, IDisposable
{
    /// <summary>
    /// Set by Dispose so that later calls do nothing.
    /// </summary>
    bool mIsDisposed;
    readonly ITabViewModelFactory mTabViewModelFactory;
    readonly ISoundManager mSoundManager;
    readonly IOpenPositionRepository mOpenPositionRepository;

    public override double MinWidth => 194;
    public override double MinHeight => 131;
    public override bool IsMaximizable => false;

    private string title;
    public override string Title
    {
        get => title;
        protected set
        {
            // The ordinal comparison skips the change notification when SetTitle rebuilds the same
            // text.
            if (string.Equals(title, value, StringComparison.Ordinal))
            {
                return;
            }

            title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    /// <summary>
    /// The constructor adds the main tab first, so CreateNotesTab's insert at index 1 lands right
    /// after it.
    /// </summary>
    public ObservableCollection<BaseTabViewModel> Tabs { get; } = new();

    private BaseTabViewModel selectedTab;
    /// <summary>
    /// Assigned only through SelectTab, which also updates each tab's IsSelected flag and the
    /// dependent commands.
    /// </summary>
    public BaseTabViewModel SelectedTab
    {
        get => selectedTab;
        private set
        {
            if (Equals(selectedTab, value))
            {
                return;
            }

            selectedTab = value;
            OnPropertyChanged(nameof(SelectedTab));
        }
    }
    public IRelayCommand<BaseTabViewModel> SelectTabCommand { get; }
    public IRelayCommand<BaseTabViewModel> CloseTabCommand { get; }
    public IRelayCommand SelectNextTabCommand { get; }
    public IRelayCommand SelectPreviousTabCommand { get; }
    public IRelayCommand CloseSelectedTabCommand { get; }

    /// <summary>
    /// Receives server, radio, ATC, wallop, broadcast, notification and error lines; kept in a
    /// field so handlers reach it without searching Tabs.
    /// </summary>
    readonly MainTabViewModel mMainTabViewModel;

    public MessagesAreaViewModel(
        ISessionManager sessionManager,
        GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService,
        IClientSessionDialogService clientSessionDialogService,
        ICommandBus commandBus,
        ITabViewModelFactory tabViewModelFactory,
        INetworkClient networkClient,
        IProfileRepository profileRepository,
        ISoundManager soundManager,
        IOpenPositionRepository openPositionRepository,
        ILayoutManager layoutManager) :
        base(sessionManager, generalSettings, globalDialogService, clientSessionDialogService, commandBus, networkClient,
            profileRepository, layoutManager)
    {
        mTabViewModelFactory = tabViewModelFactory;
        mSoundManager = soundManager;
        mOpenPositionRepository = openPositionRepository;

        // Selecting is disabled for the tab already selected; this predicate reads SelectedTab, so
        // SelectTab re-notifies it.
        SelectTabCommand = new RelayCommand<BaseTabViewModel>(SelectTab, t => t != SelectedTab);
        CloseTabCommand = new RelayCommand<BaseTabViewModel>(CloseTab);
        // Cycling needs at least two tabs, so tab creation and closing re-notify these two
        // commands.
        SelectNextTabCommand = new RelayCommand(SelectNextTab, () => Tabs.Count > 1);
        SelectPreviousTabCommand = new RelayCommand(SelectPreviousTab, () => Tabs.Count > 1);
        // Enabled only while the selected tab reports IsCloseable; a null selection also disables
        // it.
        CloseSelectedTabCommand = new RelayCommand(() => CloseTab(SelectedTab), () => SelectedTab is { IsCloseable: true });

        mMainTabViewModel = mTabViewModelFactory.CreateMainTabViewModel();
        Tabs.Add(mMainTabViewModel);
        // The notes tab is created at startup only if the profile's saved notes list has entries;
        // otherwise it first appears on a NoteCreated event.
        if (Session.Profile.MessagesAreaSettings.Notes.Count > 0)
        {
            CreateNotesTab();
        }

        // Sets the initial title before any connection event arrives.
        SetTitle();
    }

    public void HandleEvent(ClientSessionStarted a)
    {
        SelectTab(mMainTabViewModel);
    }

    public override void HandleEvent(ConnectionStateChanged evt)
    {
        // The title shows connection and session status, so this and the session handlers rebuild
        // it before passing the event to the base class.
        SetTitle();
        base.HandleEvent(evt);
    }

    public void HandleEvent(CallsignChanged a)
    {
        SetTitle();
    }

    public override void HandleEvent(ServerSessionActivated evt)
    {
        SetTitle();
        base.HandleEvent(evt);
    }

    public override void HandleEvent(ServerSessionDeactivated evt)
    {
        SetTitle();
        base.HandleEvent(evt);
    }

    public void HandleEvent(WallopRequested evt)
    {
        // Focus is requested and the main tab selected before the command line is pre-filled with
        // ".wallop", the aircraft id and a trailing space.
        EventBus.Publish(this, MessagesAreaFocusRequested.Instance);

        SelectTab(mMainTabViewModel);

        EventBus.Publish(this, new SetMessagesAreaCommandLineRequested(".wallop " + evt.AircraftId + " "));
    }


    public void HandleEvent(ChatTabCloseRequested evt)
    {
        // Callsigns are matched with ==, an exact case-sensitive comparison; nothing happens when
        // no chat tab matches.
        var tab = Tabs.OfType<ChatTabViewModel>().FirstOrDefault(t => t.Callsign == evt.Callsign);
        if (tab != null)
        {
            CloseTab(tab);
        }
    }

    public void HandleEvent(NotesTabCloseRequested evt)
    {
        // Takes the first notes tab; NoteCreated reuses an existing one, so this class creates at
        // most one.
        var tab = Tabs.OfType<NotesTabViewModel>().FirstOrDefault();

        if (tab != null)
        {
            CloseTab(tab);
        }
    }

    public void HandleEvent(NotificationPosted evt)
    {
        mMainTabViewModel.AddText(evt.Message, MessageType.Info);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(ErrorOccurred evt)
    {
        mMainTabViewModel.AddText(evt.Error, MessageType.Error);
        SelectTab(mMainTabViewModel);

        mSoundManager.Play(SoundEvent.Error);
    }

    public void HandleEvent(ServerMessageReceived evt)
    {
        mMainTabViewModel.AddText("[SERVER] " + evt.Text, MessageType.Server);
        // Received lines only flag the main tab as waiting rather than switching to it.
        SetMessageWaitingIndication(mMainTabViewModel);
    }

    public void HandleEvent(RadioMessageSent evt)
    {
        mMainTabViewModel.AddText($"{Session.PrimaryPosition.RadioName}: {evt.Text}", MessageType.OutgoingRadio);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(RadioMessageReceived evt)
    {
        // One line is added per listed frequency: the primary position's frequency gets the short
        // "sender: text" form, any other includes the formatted frequency. The sound plays once,
        // however many frequencies there are.
        foreach (var frequency in evt.Frequencies)
        {
            if (frequency == Session.PrimaryPosition.Frequency)
            {
                mMainTabViewModel.AddText(GetRadioMessageSender(evt.From) + ": " + evt.Text,
                    MessageType.IncomingRadioPrimary);
            }
            else
            {
                mMainTabViewModel.AddText($"{GetRadioMessageSender(evt.From)} on {FrequencyFormatter.Format(frequency)}: {evt.Text}",
                    MessageType.IncomingRadioSecondary);
            }
        }

        SetMessageWaitingIndication(mMainTabViewModel);
        mSoundManager.Play(SoundEvent.RadioMessage);
    }

    public void HandleEvent(AtcMessageSent evt)
    {
        // Own ATC lines are labelled from the local session through the static overload; received
        // ones are labelled by looking up the sender's open position.
        mMainTabViewModel.AddText($"[ATC] {GetAtcChatSender(Session)}: {evt.Text}", MessageType.Atc);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(AtcMessageReceived evt)
    {
        mMainTabViewModel.AddText($"[ATC] {GetAtcChatSender(evt.From)}: {evt.Text}", MessageType.Atc);
        SetMessageWaitingIndication(mMainTabViewModel);
        // Unlike the other received messages, the ATC chat sound depends on a general setting.
        if (mGeneralSettings.PlayAtcChatSound)
        {
            mSoundManager.Play(SoundEvent.AtcChat);
        }
    }

    public void HandleEvent(WallopMessageSent evt)
    {
        mMainTabViewModel.AddText($"[WALLOP] {Session.Callsign}: {evt.Text}", MessageType.Wallop);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(WallopMessageReceived evt)
    {
        mMainTabViewModel.AddText($"[WALLOP] {evt.From}: {evt.Text}", MessageType.Wallop);
        SetMessageWaitingIndication(mMainTabViewModel);
        mSoundManager.Play(SoundEvent.Broadcast);
    }

    public void HandleEvent(BroadcastMessageSent evt)
    {
        mMainTabViewModel.AddText($"[BROADCAST] {Session.Callsign}: {evt.Text}", MessageType.Broadcast);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(BroadcastMessageReceived evt)
    {
        mMainTabViewModel.AddText($"[BROADCAST] {evt.From}: {evt.Text}", MessageType.Broadcast);
        SetMessageWaitingIndication(mMainTabViewModel);
        mSoundManager.Play(SoundEvent.Broadcast);
    }

    public void HandleEvent(VnasBroadcastMessageSent evt)
    {
        mMainTabViewModel.AddText($"[VNAS BROADCAST] {Session.Callsign}: {evt.Text}", MessageType.VnasBroadcast);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(VnasBroadcastMessageReceived evt)
    {
        mMainTabViewModel.AddText($"[VNAS BROADCAST] {evt.From}: {evt.Text}", MessageType.VnasBroadcast);
        SetMessageWaitingIndication(mMainTabViewModel);
        mSoundManager.Play(SoundEvent.Broadcast);
    }

    public async void HandleEvent(ChatTabRequested evt)
    {
        // The window is asked to show before the chat tab is found or created.
        EventBus.Publish(this, new ToolWindowShowRequested(ToolWindowType.MessagesArea));

        var tab = Tabs.OfType<ChatTabViewModel>().FirstOrDefault(t => t.Callsign == evt.Callsign);

        if (tab is null)
        {
            tab = await CreateChatTab(evt.Callsign);
        }

        // Reselection is skipped when the tab is already selected.
        if (tab != SelectedTab)
        {
            SelectTab(tab);
        }

        if (evt.RequestControllerInfo)
        {
            // Controller info is requested only when the event asks for it, after the tab is
            // selected.
            await mCommandBus.Handle(new RequestControllerInfoCommand(tab.Callsign));
        }

        // Focus is requested last, once the tab exists and is selected.
        EventBus.Publish(this, new ChatTabFocusRequested(tab.Callsign));
    }

    public void HandleEvent(PrivateMessageSent evt)
    {
        // Sent private messages go to an open chat tab; with none open, a summary line with the
        // recipient upper-cased goes to the main tab and no chat tab is created.
        var tab = GetChatTab(evt.To);
        if (tab != null)
        {
            tab.AddText(Session.Callsign + ": " + evt.Text, MessageType.OutgoingPrivate);
        }
        else
        {
            mMainTabViewModel.AddText("Private message sent to " + evt.To.ToUpper() + ": " + evt.Text, MessageType.Info);
            SelectTab(mMainTabViewModel);
        }
    }

    public void HandleEvent(ContactMeSent evt)
    {
        var tab = GetChatTab(evt.To);
        if (tab != null)
        {
            tab.AddText("Contact me sent", MessageType.Info);
        }
        else
        {
            mMainTabViewModel.AddText("Contact me sent to " + evt.To, MessageType.Info);
            SelectTab(mMainTabViewModel);
        }
    }

    public async void HandleEvent(PrivateMessageReceived evt)
    {
        // A leading "***" marks a text override. Overrides from a callsign ending in "_ATIS" go to
        // the main tab as ATIS updates with all leading asterisks trimmed, e.g. "***INFO B"
        // becomes "INFO B", and no chat tab is opened.
        var isTextOverride = evt.Text.StartsWith("***");

        if (isTextOverride && evt.From.EndsWith("_ATIS"))
        {
            mMainTabViewModel.AddText($"{evt.From}: {evt.Text.TrimStart('*')}", MessageType.AtisUpdate);
            mSoundManager.Play(SoundEvent.Broadcast);
            SelectTab(mMainTabViewModel);
            return;
        }

        var tab = GetChatTab(evt.From);
        if (tab is null)
        {
            // Unlike a sent message, a received one opens a chat tab for the sender when none
            // exists.
            tab = await CreateChatTab(evt.From);
        }

        tab.AddText($"{evt.From}: {evt.Text}", isTextOverride ? MessageType.TextOverride : MessageType.IncomingPrivate);
        mSoundManager.Play(isTextOverride ? SoundEvent.TextOverride : SoundEvent.PrivateMessage);

        // Overrides take the selection at once; ordinary messages only flag the tab if it is not
        // selected.
        if (isTextOverride)
        {
            SelectTab(tab);
        }
        else
        {
            SetMessageWaitingIndication(tab);
        }
    }

    public void HandleEvent(LastTxRequested evt)
    {
        mMainTabViewModel.AddText(evt.Header, MessageType.LastTx);
        // Entries follow the header, each indented with a tab character.
        evt.Entries.ForEach(e => { mMainTabViewModel.AddText("\t" + e, MessageType.Info); });
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(TextEchoRequested evt)
    {
        var echoText = evt.Text;
        // Replaces the two-character sequences backslash-n, backslash-s and backslash-t with a
        // line break, a space and four spaces, so an input of A, backslash, n, B shows as two
        // lines.
        echoText = echoText.Replace(@"\n", "\r\n");
        echoText = echoText.Replace(@"\s", " ");
        echoText = echoText.Replace(@"\t", "    ");

        mMainTabViewModel.AddText(echoText, MessageType.Echo);
        SelectTab(mMainTabViewModel);
    }

    public void HandleEvent(NoteCreated evt)
    {
        // Reuses the existing notes tab, creating it on first use, then selects it.
        var tab = Tabs.OfType<NotesTabViewModel>().FirstOrDefault();

        if (tab is null)
        {
            tab = CreateNotesTab();
        }

        tab.AddNote(evt.Text);
        SelectTab(tab);
    }

    /// <summary>
    /// Builds "facility position" for the local session, adding " (S)" for a supervisor or " (I)"
    /// for an instructor role.
    /// </summary>
    static string GetAtcChatSender(ClientSession session)
    {
        var sb = new StringBuilder();

        sb.AppendFormat("{0} {1}", session.PrimaryFacility.Id, session.PrimaryPosition.Name);
        if (session.Profile.Role == PositionRole.Supervisor)
        {
            sb.Append(" (S)");
        }
        else if (session.Profile.Role == PositionRole.Instructor)
        {
            sb.Append(" (I)");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Falls back to the raw callsign when no open position matches; otherwise it follows the local
    /// format but omits the facility prefix when FacilityId is null or empty.
    /// </summary>
    string GetAtcChatSender(string callsign)
    {
        var op = mOpenPositionRepository.FindOneByCallsign(callsign);
        if (op is null)
        {
            return callsign;
        }

        var sb = new StringBuilder();

        sb.Append(string.IsNullOrEmpty(op.FacilityId) ? "" : op.FacilityId + " ");
        sb.Append(op.Name);
        if (op.Role == PositionRole.Supervisor)
        {
            sb.Append(" (S)");
        }
        else if (op.Role == PositionRole.Instructor)
        {
            sb.Append(" (I)");
        }

        return sb.ToString();
    }

    string GetRadioMessageSender(string callsign)
    {
        // Uses the open position's radio name, or the callsign if no position is found or its
        // radio name is null.
        return mOpenPositionRepository.FindOneByCallsign(callsign)?.RadioName ?? callsign;
    }

    static void SetMessageWaitingIndication(BaseTabViewModel tab)
    {
        // A selected tab never gets the flag, since its messages are in view; SelectTab clears it
        // on selection.
        if (!tab.IsSelected)
        {
            tab.HasMessageWaiting = true;
        }
    }

    void SetTitle()
    {
        // Examples: "Messages - Connected as ABC - Session is ACTIVE", "Messages - Connected -
        // Session is INACTIVE" when the callsign is empty, or "Messages - Not Connected".
        StringBuilder sb = new("Messages");

        if (mNetworkClient.IsConnected)
        {
            sb.Append(!string.IsNullOrEmpty(Session.Callsign) ? $" - Connected as {Session.Callsign}" : " - Connected");
            sb.Append(Session.IsServerSessionActive ? " - Session is ACTIVE" : " - Session is INACTIVE");
        }
        else
        {
            sb.Append(" - Not Connected");
        }

        Title = sb.ToString();
    }

    ChatTabViewModel GetChatTab(string callsign)
    {
        return Tabs.OfType<ChatTabViewModel>().FirstOrDefault(t => t.Callsign == callsign);
    }

    async Task<ChatTabViewModel> CreateChatTab(string callsign)
    {
        // The existing-tab check follows the await because another handler may have created a tab
        // for this callsign while the name was being fetched.
        var realName = await mNetworkClient.Hub.GetRealName(callsign);

        var existingTab = GetChatTab(callsign);
        if (existingTab != null)
        {
            return existingTab;
        }

        var chatTab = mTabViewModelFactory.CreateChatTabViewModel(callsign);
        // New chat tabs open with the real name, or "Unknown" when null is returned.
        chatTab.AddText($"Name: {realName ?? "Unknown"}", MessageType.Info);
        Tabs.Add(chatTab);
        SelectNextTabCommand.NotifyCanExecuteChanged();
        SelectPreviousTabCommand.NotifyCanExecuteChanged();

        return chatTab;
    }

    NotesTabViewModel CreateNotesTab()
    {
        var notesTab = mTabViewModelFactory.CreateNotesTabViewModel();
        // Inserted at index 1 so the notes tab sits directly after the main tab.
        Tabs.Insert(1, notesTab);
        SelectNextTabCommand.NotifyCanExecuteChanged();
        SelectPreviousTabCommand.NotifyCanExecuteChanged();

        return notesTab;
    }

    void SelectTab(BaseTabViewModel tab)
    {
        // SelectedTab is set before the loop, which compares each tab against it.
        SelectedTab = tab;
        foreach (var baseTabViewModel in Tabs)
        {
            baseTabViewModel.IsSelected = baseTabViewModel == SelectedTab;
        }

        // Clearing the waiting flag pairs with SetMessageWaitingIndication, which sets it only on
        // unselected tabs.
        SelectedTab.HasMessageWaiting = false;

        // Both commands' predicates read SelectedTab, so they are re-evaluated here.
        SelectTabCommand.NotifyCanExecuteChanged();
        CloseSelectedTabCommand.NotifyCanExecuteChanged();
    }

    void CloseTab(BaseTabViewModel tab)
    {
        // When the selected tab closes, a neighbour is selected while the tab is still in the
        // list, so the index stays valid: the next tab, or the previous one if it was last. E.g.
        // with [Main, Notes, Chat], closing Chat selects Notes and closing Notes selects Chat.
        if (tab == SelectedTab)
        {
            var index = Tabs.IndexOf(tab);

            if (index == Tabs.Count - 1)
            {
                index--;
            }
            else
            {
                index++;
            }

            SelectTab(Tabs[index]);
        }

        // Removal comes after reselection; the cycling commands are re-notified because the tab
        // count dropped.
        Tabs.Remove(tab);
        SelectNextTabCommand.NotifyCanExecuteChanged();
        SelectPreviousTabCommand.NotifyCanExecuteChanged();
    }

    void SelectNextTab()
    {
        var index = Tabs.IndexOf(SelectedTab);

        index++;
        // Wraps forward: with three tabs, index 2 becomes 3 and then 0.
        if (index >= Tabs.Count)
        {
            index = 0;
        }

        SelectTab(Tabs[index]);
    }

    void SelectPreviousTab()
    {
        var index = Tabs.IndexOf(SelectedTab);

        index--;
        // Wraps backward: from index 0 the selection moves to the last tab.
        if (index < 0)
        {
            index = Tabs.Count - 1;
        }

        SelectTab(Tabs[index]);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Removes this instance from the event bus so HandleEvent calls stop reaching it; this
            // happens only on explicit disposal.
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
