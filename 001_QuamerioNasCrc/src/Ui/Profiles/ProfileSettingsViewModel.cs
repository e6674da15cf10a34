using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Commands;

namespace Quamerio.Nas.Crc.Ui.Profiles;

/// <summary>
/// ViewModel for profile settings.
/// </summary>
public class ProfileSettingsViewModel : INotifyPropertyChanged
{
    private readonly INetworkClient mNetworkClient;
    private readonly ISessionManager mSessionManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileSettingsViewModel"/> class.
    /// </summary>
    public ProfileSettingsViewModel(ISessionManager sessionManager, INetworkClient networkClient)
    {
        mSessionManager = sessionManager;
        mNetworkClient = networkClient;

        OnClosedCommand = new AsyncCommand(OnClosed);
    }

    /// <inheritdoc/>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <inheritdoc cref="Profile"/>
    public Profile Profile => mSessionManager.CurrentSession.Profile;

    /// <inheritdoc cref="Profiles.ControllerListSettings.CompactView"/>
    public bool ControllerListCompactView
    {
        // Reads through the current session on every access, so a session switch changes what this
        // shows.
        get => Profile.ControllerListSettings.CompactView;
        set
        {
            // Without this guard an unchanged value would still republish the settings event and
            // PropertyChanged.
            if (ControllerListCompactView == value)
            {
                return;
            }

            Profile.ControllerListSettings.CompactView = value;
            // Published after the profile is written, so handlers that read the profile see the
            // new value.
            OnControllerListCompactViewChanged();

            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the command to execute when this window is closed.
    /// </summary>
    public IAsyncCommand OnClosedCommand { get; }

    private void OnControllerListCompactViewChanged()
    {
        EventBus.Publish(this, ControllerListSettingsChanged.Instance);
    }

    /// <summary>
    /// Executes the <see cref="OnClosedCommand"/>.
    /// </summary>
    public async Task OnClosed()
    {
        // Outside a started server session the edited text stays local and nothing is sent.
        if (mSessionManager.CurrentSession.IsServerSessionStarted)
        {
            // Sends the text as it stands at close, even if it was not edited.
            await mNetworkClient.Hub.SetControllerInfo(Profile.ControllerInfo);
        }
    }

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
