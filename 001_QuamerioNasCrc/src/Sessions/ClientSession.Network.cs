using System.Reflection;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// The session's connection: connecting starts a server session for the chosen position, which
/// non-observers work as the active controller.
/// </summary>
public partial class ClientSession
{
    private INetworkClient? mNetworkClient;
    private NasEnvironment? mEnvironment;
    private string? mSelectedAircraftId;

    public Artcc Artcc { get; set; } = null!;
    public Facility? PrimaryRadarFacility => PrimaryFacility == null ? null : Artcc?.DetermineRadarFacility(PrimaryFacility);
    public string Callsign { get; private set; } = "";
    public PositionRole Role { get; private set; }
    public NetworkRating NetworkRating { get; private set; }
    public bool IsServerSessionStarted { get; private set; }
    public bool HasSupervisorPrivileges => NetworkRating >= NetworkRating.Supervisor;
    public bool IsLive => mEnvironment is { IsSweatbox: false };

    public string? SelectedAircraftId
    {
        get => mSelectedAircraftId;
        set
        {
            if (mSelectedAircraftId == value)
            {
                return;
            }

            mSelectedAircraftId = value;
            EventBus.Publish(this, SelectedAircraftIdChanged.Instance);
        }
    }

    public async Task Connect(INetworkClient networkClient, NasEnvironment environment, Position position, PositionRole role,
        NetworkRating rating, string realName)
    {
        EventBus.Register(this);
        EventBus.Publish(this, new ConnectionInitiated(PrimaryPosition!));
        mNetworkClient = networkClient;
        await networkClient.Connect(environment.ClientHubUrl);
        IsConnected = true;
        mEnvironment = environment;
        Role = role;
        NetworkRating = rating;
        IsObserver = rating == NetworkRating.Observer || role == PositionRole.Observer;

        var facilityId = PrimaryFacility?.Id ?? Profile.ArtccId;
        var assembly = GetType().Assembly;
        var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "";
        await networkClient.Hub.StartSession(new StartSessionDto(Profile.ArtccId, facilityId, position.Id!, role, rating,
            assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product, version, realName, Profile.ControllerInfo,
            Environment.MachineName, null, false));

        var previousPosition = PrimaryPosition;
        PrimaryPosition = position;
        Callsign = position.Callsign ?? "";
        Profile.LastUsedPositionId = position.Id;
        Profile.LastUsedEnvironment = environment.Name;
        IsServerSessionStarted = true;
        EventBus.Publish(this, CallsignChanged.Instance);
        if (previousPosition != null && previousPosition != position)
        {
            EventBus.Publish(this, new ActivePositionChanged(previousPosition, position, true));
        }

        EventBus.Publish(this, ServerSessionStarted.Instance);

        if (!IsObserver)
        {
            await networkClient.Hub.ActivateSession();
            SetServerSessionActive(true);
        }
    }

    public async Task Disconnect()
    {
        if (mNetworkClient is not { IsConnected: true })
        {
            return;
        }

        if (IsServerSessionStarted)
        {
            await mNetworkClient.Hub.EndSession();
        }

        await mNetworkClient.Disconnect();
    }

    public void SetServerSessionActive(bool isActive)
    {
        if (IsServerSessionActive == isActive)
        {
            return;
        }

        IsServerSessionActive = isActive;
        EventBus.Publish(this, isActive ? ServerSessionActivated.Instance : ServerSessionDeactivated.Instance);
    }

    public async Task SendFrequencies(List<int> transmit, List<int> listen)
    {
        if (mNetworkClient is { IsConnected: true } && IsServerSessionStarted)
        {
            await mNetworkClient.Hub.SetFrequencies(new SetFrequenciesDto(transmit, listen));
        }
    }

    public void HandleEvent(Disconnected _)
    {
        IsConnected = false;
        SetServerSessionActive(false);
        if (IsServerSessionStarted)
        {
            IsServerSessionStarted = false;
            EventBus.Publish(this, ServerSessionEnded.Instance);
        }

        Callsign = "";
        EventBus.Publish(this, CallsignChanged.Instance);
    }
}
