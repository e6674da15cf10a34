/*
 * Gives every window view model the shared services, the menu commands and the menu header texts
 * that track connection and server session state. Handlers for ConnectionStateChanged,
 * ServerSessionActivated and ServerSessionDeactivated raise PropertyChanged for the header they
 * affect. The tool window toggles publish a ToolWindowToggleRequested event and then raise changes
 * for the visibility flags, which read straight from the current profile. A derived class that is
 * disposed must unregister from the event bus itself.
 */
using System.ComponentModel;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.ToolWindows;

namespace Quamerio.Nas.Crc.Ui.Windows;

/// <summary>
/// Base of the display and tool window view models: the services they share and the commands of
/// the window menu. Registers itself on the event bus; a derived Dispose unregisters it.
/// </summary>
public abstract class WindowViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// The services are protected so derived view models use the same instances the base commands
    /// use.
    /// </summary>
    protected readonly ISessionManager mSessionManager;
    protected readonly GeneralSettings mGeneralSettings;
    protected readonly IGlobalDialogService mGlobalDialogService;
    protected readonly IClientSessionDialogService mClientSessionDialogService;
    protected readonly ICommandBus mCommandBus;
    protected readonly INetworkClient mNetworkClient;
    protected readonly IProfileRepository mProfileRepository;
    protected readonly ILayoutManager mLayoutManager;

    protected WindowViewModel(ISessionManager sessionManager, GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService, IClientSessionDialogService clientSessionDialogService,
        ICommandBus commandBus, INetworkClient networkClient, IProfileRepository profileRepository,
        ILayoutManager layoutManager)
    {
        mSessionManager = sessionManager;
        mGeneralSettings = generalSettings;
        mGlobalDialogService = globalDialogService;
        mClientSessionDialogService = clientSessionDialogService;
        mCommandBus = commandBus;
        mNetworkClient = networkClient;
        mProfileRepository = profileRepository;
        mLayoutManager = layoutManager;

        // The two commands named Maximize and Restore run the connection and server session
        // toggles; their headers come from MaximizeHeader and RestoreHeader.
        MaximizeCommand = new AsyncCommand(ToggleConnection);
        RestoreCommand = new AsyncCommand(ToggleServerSessionActive);
        SaveProfileCommand = new RelayCommand(SaveProfile);
        SaveProfileAsCommand = new RelayCommand(mClientSessionDialogService.ShowSaveProfileAsDialog);
        ShowProfileSettingsCommand = new RelayCommand(mClientSessionDialogService.ShowProfileSettingsDialog);
        ShowGeneralSettingsCommand = new AsyncCommand(mClientSessionDialogService.ShowGeneralSettingsDialog);
        ShowHelpCommand = new RelayCommand(mClientSessionDialogService.ShowHelpDialog);
        // Ends the current session, passing true to EndSession.
        SwitchProfileCommand = new AsyncCommand(() => mSessionManager.EndSession(true));
        ToggleMessagesAreaCommand = new RelayCommand(() => ToggleToolWindow(ToolWindowType.MessagesArea));
        ToggleControllerListCommand = new RelayCommand(() => ToggleToolWindow(ToolWindowType.ControllerList));
        ToggleVoiceSwitchCommand = new RelayCommand(() => ToggleToolWindow(ToolWindowType.VoiceSwitch));

        // Registered last, so an event handled at once finds every field and command already set.
        EventBus.Register(this);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Read through on every access, so after a profile switch it refers to the new session.
    /// </summary>
    protected ClientSession Session => mSessionManager.CurrentSession;

    /// <summary>
    /// The setter does not raise PropertyChanged, so a derived class that changes the title must
    /// raise it itself.
    /// </summary>
    public virtual string Title { get; protected set; } = "";
    public virtual bool IsMaximizable => true;

    /// <summary>
    /// The first menu item connects or disconnects.
    /// </summary>
    public string MaximizeHeader => mNetworkClient.IsConnected ? "Disconnect" : "Connect...";
    /// <summary>
    /// Read again when ServerSessionActivated or ServerSessionDeactivated arrives.
    /// </summary>
    public string RestoreHeader => Session.IsServerSessionActive ? "Deactivate Session" : "Activate Session";

    /// <summary>
    /// These flags read the window settings that ToolWindow.SetVisible writes, so they reflect a
    /// window's state after its toggle has been handled.
    /// </summary>
    public bool IsMessagesAreaVisible => Session.Profile.MessagesAreaSettings.WindowSettings.IsVisible;
    public bool IsControllerListVisible => Session.Profile.ControllerListSettings.WindowSettings.IsVisible;
    public bool IsVoiceSwitchVisible => Session.Profile.VoiceSwitchSettings.WindowSettings.IsVisible;

    public IAsyncCommand MaximizeCommand { get; }
    public IAsyncCommand RestoreCommand { get; }
    public IRelayCommand SaveProfileCommand { get; }
    public IRelayCommand SaveProfileAsCommand { get; }
    public IRelayCommand ShowProfileSettingsCommand { get; }
    public IAsyncCommand ShowGeneralSettingsCommand { get; }
    public IRelayCommand ShowHelpCommand { get; }
    public IAsyncCommand SwitchProfileCommand { get; }
    public IRelayCommand ToggleMessagesAreaCommand { get; }
    public IRelayCommand ToggleControllerListCommand { get; }
    public IRelayCommand ToggleVoiceSwitchCommand { get; }

    public virtual void HandleEvent(ConnectionStateChanged evt) => OnPropertyChanged(nameof(MaximizeHeader));

    public virtual void HandleEvent(ServerSessionActivated evt) => OnPropertyChanged(nameof(RestoreHeader));

    public virtual void HandleEvent(ServerSessionDeactivated evt) => OnPropertyChanged(nameof(RestoreHeader));

    protected void OnPropertyChanged(string propertyName)
    {
        // Does nothing when no binding is listening.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Window places are taken from the open windows before the profile is written.
    /// </summary>
    protected void SaveProfile()
    {
        mLayoutManager.UpdateAllWindowSettings();
        mProfileRepository.Save(Session.Profile);
        // If Save throws, no notice is shown.
        EventBus.Notify("Profile saved.");
    }

    private async Task ToggleConnection()
    {
        if (!mNetworkClient.IsConnected)
        {
            // When not connected, the command only opens the connect dialog and returns, without
            // waiting for a connection.
            mClientSessionDialogService.ShowConnectDialog();
            return;
        }

        // The confirmation is asked only when the general setting requests it; declining leaves
        // the connection as it is.
        if (mGeneralSettings.PromptToConfirmDisconnect && !mGlobalDialogService.Confirm("Are you sure you want to disconnect?"))
        {
            return;
        }

        await mNetworkClient.Disconnect();
    }

    /// <summary>
    /// The second menu item activates or deactivates a started, non-observer server session.
    /// </summary>
    private async Task ToggleServerSessionActive()
    {
        // Without a connection, a started server session and a non-observer role, the command does
        // nothing.
        if (!mNetworkClient.IsConnected || !Session.IsServerSessionStarted || Session.IsObserver)
        {
            return;
        }

        // The direction is fixed before the await, so the local flag is set to what was sent to
        // the hub.
        var activate = !Session.IsServerSessionActive;
        await (activate ? mNetworkClient.Hub.ActivateSession() : mNetworkClient.Hub.DeactivateSession());
        // The session flag changes only after the hub call completes; if that call throws, the
        // local state stays as it was.
        Session.SetServerSessionActive(activate);
    }

    private void ToggleToolWindow(ToolWindowType type)
    {
        // Only the type is known here, so all three visibility flags are raised below rather than
        // the one that changed.
        EventBus.Publish(this, new ToolWindowToggleRequested(type));
        OnPropertyChanged(nameof(IsMessagesAreaVisible));
        OnPropertyChanged(nameof(IsControllerListVisible));
        OnPropertyChanged(nameof(IsVoiceSwitchVisible));
    }
}
