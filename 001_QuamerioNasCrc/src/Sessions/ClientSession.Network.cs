/*
 * Drives the server side of a session over an INetworkClient. Connect opens the hub connection and
 * sends a StartSessionDto built from the profile, the position and the assembly's product and
 * version. It then saves the chosen parameters and activates the session unless the user is
 * observing. The session flags are set by the HandleEvent methods in ClientSession.cs when the
 * events published here arrive, so the publish order matters. The last StartSessionDto is kept so
 * that moving to another position resends it with only the facility and position changed.
 */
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
/// non-observers then work as the active controller. The session state follows the events
/// published here.
/// </summary>
public partial class ClientSession
{
    private INetworkClient? mNetworkClient;
    private NasEnvironment? mEnvironment;
    private string? mSelectedAircraftId;
    /// <summary>
    /// The last start request sent; MoveServerSession copies it, so role, rating, name and the
    /// other fields stay as they were sent at connect.
    /// </summary>
    private StartSessionDto? mStartSession;

    public Facility? PrimaryRadarFacility => PrimaryFacility == null ? null : Artcc?.DetermineRadarFacility(PrimaryFacility);
    public string Callsign { get; private set; } = "";
    public NetworkRating NetworkRating { get; private set; }
    /// <summary>
    /// Compares the enum's underlying values: Supervisor and any rating with a higher value
    /// qualify.
    /// </summary>
    public bool HasSupervisorPrivileges => NetworkRating >= NetworkRating.Supervisor;
    /// <summary>
    /// False before any successful connect, while mEnvironment is still null.
    /// </summary>
    public bool IsLive => mEnvironment is { IsSweatbox: false };

    public string? SelectedAircraftId
    {
        get => mSelectedAircraftId;
        set
        {
            // Setting the same value again publishes nothing.
            if (mSelectedAircraftId == value)
            {
                return;
            }

            mSelectedAircraftId = value;
            EventBus.Publish(this, SelectedAircraftIdChanged.Instance);
        }
    }

    /// <summary>
    /// A failure after the hub connection is made disconnects again before it is passed on.
    /// </summary>
    public async Task Connect(INetworkClient networkClient, NasEnvironment environment, Position position, PositionRole role,
        NetworkRating rating, string realName)
    {
        var previousPosition = PrimaryPosition;
        PrimaryPosition = position;
        // The event carries the position held before this call.
        EventBus.Publish(this, new ConnectionInitiated(previousPosition!));
        mNetworkClient = networkClient;
        // A failure here propagates directly; only failures after the hub connection exists reach
        // the catch below.
        await networkClient.Connect(environment.ClientHubUrl);
        try
        {
            var assembly = GetType().Assembly;
            // Without a primary facility, the ARTCC id is sent as the facility id; a missing
            // product attribute gives null and a missing version gives an empty string.
            mStartSession = new StartSessionDto(Profile.ArtccId, PrimaryFacility?.Id ?? Profile.ArtccId,
                position.Id!, role, rating, assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product,
                assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "", realName,
                Profile.ControllerInfo, Environment.MachineName, null, false);
            await networkClient.Hub.StartSession(mStartSession);
        }
        catch
        {
            await networkClient.Disconnect();
            throw;
        }

        mEnvironment = environment;
        NetworkRating = rating;
        // Either an observer rating or an observer role makes the session an observer.
        IsObserver = rating == NetworkRating.Observer || role == PositionRole.Observer;
        await mProfileRepository.SaveSessionParameters(Profile.Id, environment.Name, position.Id!, role, rating);
        Profile.LastUsedPositionId = position.Id;
        Profile.LastUsedEnvironment = environment.Name;
        Profile.Role = role;
        Profile.NetworkRating = rating;
        Callsign = position.Callsign ?? "";
        EventBus.Publish(this, CallsignChanged.Instance);
        // A position change is announced only when there was an earlier position with a different
        // id; true marks it as the primary position.
        if (previousPosition != null && previousPosition.Id != position.Id)
        {
            EventBus.Publish(this, new ActivePositionChanged(previousPosition, position, true));
        }

        // Its handler sets IsServerSessionStarted, which Disconnect, MoveServerSession and
        // SendFrequencies check.
        EventBus.Publish(this, ServerSessionStarted.Instance);
        if (!IsObserver)
        {
            await networkClient.Hub.ActivateSession();
            // Publishes ServerSessionActivated only if the session was not already active; that
            // event's handler sets IsServerSessionActive.
            SetServerSessionActive(true);
        }
    }

    public async Task Disconnect()
    {
        // Does nothing unless connected; EndSession is sent only for a started server session, and
        // then the connection is closed.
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

    /// <summary>
    /// A started server session moves to the new position: the hub replaces it, and an active one is
    /// activated again.
    /// </summary>
    private async Task MoveServerSession(string facilityId, Position position)
    {
        if (mNetworkClient is not { IsConnected: true } || !IsServerSessionStarted || mStartSession == null)
        {
            return;
        }

        // The with expression keeps every other field from the connect and changes only the
        // facility and position.
        mStartSession = mStartSession with { FacilityId = facilityId, PositionId = position.Id! };
        await mNetworkClient.Hub.StartSession(mStartSession);
        Callsign = position.Callsign ?? "";
        EventBus.Publish(this, CallsignChanged.Instance);
        if (IsServerSessionActive)
        {
            await mNetworkClient.Hub.ActivateSession();
        }
    }

    public void SetServerSessionActive(bool isActive)
    {
        // Publishes only on a change; IsServerSessionActive itself is set by the handler of the
        // published event.
        if (IsServerSessionActive != isActive)
        {
            EventBus.Publish(this, isActive ? ServerSessionActivated.Instance : ServerSessionDeactivated.Instance);
        }
    }

    public async Task SendFrequencies(List<int> transmit, List<int> listen)
    {
        // Without a connection and a started server session, the frequencies are not sent.
        if (mNetworkClient is { IsConnected: true } && IsServerSessionStarted)
        {
            await mNetworkClient.Hub.SetFrequencies(new SetFrequenciesDto(transmit, listen));
        }
    }

    public void HandleEvent(ConnectionStateChanged evt)
    {
        // The Callsign check makes this run once per disconnect, so repeated Disconnected states
        // do not publish again.
        if (evt.ConnectionState == ConnectionState.Disconnected && Callsign != "")
        {
            Callsign = "";
            SelectedAircraftId = null;
            EventBus.Publish(this, CallsignChanged.Instance);
        }
    }
}
