// Stands in for the network's client hub (the client's IClientHub calls, answered with the calls its
// spoke registers): a session for a position becomes an open position, what clients publish on a topic
// is relayed to its subscribers, messages go between connected sessions and requests are answered
// from what clients have sent. No traffic is simulated; hub methods not listed here do not exist.
using Microsoft.AspNetCore.SignalR;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub : Hub
{
    private readonly NetworkState mState;

    public ClientHub(NetworkState state)
    {
        mState = state;
    }

    public async Task StartSession(StartSessionDto dto)
    {
        var artcc = NetworkState.LoadArtcc(dto.ArtccId) ?? throw new HubException($"Unknown ARTCC {dto.ArtccId}.");
        var (facilityId, position) = artcc.FindPosition(dto.PositionId) ?? default;
        if (position == null)
        {
            throw new HubException($"Unknown position {dto.PositionId}.");
        }

        var frequencies = position.Frequency > 0 ? new List<int> { position.Frequency } : [];
        var session = new NetworkSession
        {
            ConnectionId = Context.ConnectionId,
            Start = dto,
            OpenPosition = CreateOpenPosition(Context.ConnectionId, artcc, artcc.FindFacility(facilityId!)!, position, dto),
            ControllerInfo = dto.ControllerInfo,
            TransmitFrequencies = frequencies,
            ReceiveFrequencies = frequencies
        };
        await EndSession();
        mState.AddSession(session);
        await Publish(session.OpenPositionTopic, session.OpenPosition.Id, session.OpenPosition);
    }

    public Task ActivateSession() => SetActive(true);

    public Task DeactivateSession() => SetActive(false);

    public async Task EndSession()
    {
        var session = mState.RemoveSession(Context.ConnectionId);
        if (session != null)
        {
            await Publish(session.OpenPositionTopic, session.OpenPosition.Id, null);
        }
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        mState.RemoveSubscriptions(Context.ConnectionId);
        await EndSession();
    }

    public void SetFrequencies(SetFrequenciesDto dto)
    {
        var session = RequireSession();
        session.TransmitFrequencies = dto.TransmitFrequencies;
        session.ReceiveFrequencies = dto.ReceiveFrequencies;
    }

    public async Task Subscribe(Topic topic)
    {
        SeedAsdexSafetyLogic(topic);
        var entities = mState.Subscribe(Context.ConnectionId, topic);
        if (entities.Count > 0)
        {
            await Clients.Caller.SendAsync("ReceiveEntities", topic, entities);
        }
    }

    public void Unsubscribe(Topic topic) => mState.Unsubscribe(Context.ConnectionId, topic);

    /// <summary>
    /// Reaches each other session listening on a frequency the sender transmits on.
    /// </summary>
    public async Task SendRadioMessage(string text)
    {
        var sender = RequireSession();
        foreach (var session in mState.GetOtherSessions(Context.ConnectionId))
        {
            var frequencies = sender.TransmitFrequencies.Intersect(session.ReceiveFrequencies).ToList();
            if (frequencies.Count > 0)
            {
                await Clients.Client(session.ConnectionId).SendAsync("ReceiveRadioMessage", sender.Callsign, frequencies, text);
            }
        }
    }

    public async Task SendPrivateMessage(string to, string text)
    {
        var sender = RequireSession();
        var recipients = mState.GetOtherSessions(Context.ConnectionId)
            .Where(s => s.Callsign.Equals(to, StringComparison.OrdinalIgnoreCase)).ToList();
        if (recipients.Count == 0)
        {
            await Clients.Caller.SendAsync("ReceiveServerMessage", $"{to} is not connected.");
            return;
        }

        await Clients.Clients(recipients.Select(s => s.ConnectionId)).SendAsync("ReceivePrivateMessage", sender.Callsign, text);
    }

    public Task SendAtcMessage(string text) => SendToOthers("ReceiveAtcMessage", text, _ => true);

    public Task SendBroadcastMessage(string text) => SendToOthers("ReceiveBroadcastMessage", text, _ => true);

    public Task SendVnasBroadcastMessage(string text) => SendToOthers("ReceiveVnasBroadcastMessage", text, _ => true);

    public Task SendWallopMessage(string text) =>
        SendToOthers("ReceiveWallopMessage", text, s => s.Start.RequestedRating >= NetworkRating.Supervisor);

    public string? GetRealName(string callsign) => mState.FindSession(callsign)?.Start.RealName;

    /// <summary>
    /// The info comes back as a private message from that callsign, so it shows in its chat tab.
    /// </summary>
    public async Task RequestControllerInfo(string callsign)
    {
        var session = mState.FindSession(callsign);
        if (session == null)
        {
            await Clients.Caller.SendAsync("ReceiveServerMessage", $"{callsign} is not connected.");
            return;
        }

        var info = session.ControllerInfo.Length > 0 ? session.ControllerInfo : "No controller info.";
        await Clients.Caller.SendAsync("ReceivePrivateMessage", session.Callsign, info);
    }

    public void SetControllerInfo(string controllerInfo) => RequireSession().ControllerInfo = controllerInfo;

    public Task AmendFlightPlan(FlightPlanDto flightPlan) =>
        Publish(FlightPlanTopic(RequireSession()), flightPlan.AircraftId, flightPlan);

    public async Task RequestNewBeaconCode(string aircraftId)
    {
        var session = RequireSession();
        var topic = FlightPlanTopic(session);
        if (mState.FindEntity(topic, aircraftId) is not FlightPlanDto flightPlan)
        {
            await Clients.Caller.SendAsync("ReceiveServerMessage", $"No flight plan for {aircraftId}.");
            return;
        }

        var position = session.OpenPosition;
        await Publish(topic, aircraftId, flightPlan with
        {
            AssignedBeaconCode = mState.NextBeaconCode(topic),
            BeaconCodeAssignedBy = new SectorSpec(position.RadarFacilityId ?? position.FacilityId, position.Subset, position.SectorId ?? "")
        });
    }

    /// <summary>
    /// The voice type shows on each track and target of the aircraft that the hub holds, and stays there.
    /// </summary>
    public async Task SetVoiceType(string aircraftId, VoiceType voiceType)
    {
        foreach (var (topic, id) in mState.FindEntities(e => !ReferenceEquals(WithVoiceType(e, aircraftId, voiceType), e)))
        {
            await Amend<IEntity>(topic, id, e => WithVoiceType(e, aircraftId, voiceType));
        }
    }

    public List<string> UpdateAutoTrackAirports(UpdateAutoTrackAirportsDto dto) => mState.UpdateAutoTrackAirports(dto);

    public Task AddAsdexTempData(string facilityId, AsdexTempDataDto tempData) =>
        Publish(new Topic(TopicCategory.AsdexTempData, facilityId), tempData.Id, tempData);

    public Task DeleteAsdexTempData(string facilityId, string tempDataId) =>
        Publish(new Topic(TopicCategory.AsdexTempData, facilityId), tempDataId, null);

    public Task AddSaabSaidTempData(string facilityId, SaabSaidTempDataDto tempData) =>
        Publish(Topic.SaabSaidTempData(facilityId), tempData.Id, tempData);

    public Task DeleteSaabSaidTempData(string facilityId, string tempDataId) =>
        Publish(Topic.SaabSaidTempData(facilityId), tempDataId, null);

    private async Task SetActive(bool isActive)
    {
        var session = RequireSession();
        session.OpenPosition = session.OpenPosition with { IsActive = isActive };
        await Publish(session.OpenPositionTopic, session.OpenPosition.Id, session.OpenPosition);
    }

    private Task Publish(Topic topic, string id, IEntity? entity) => mState.Publish(Clients, topic, id, entity);

    /// <summary>
    /// The ASDE-X and SAAB SAID temp data sets: returns the set already holding the data, -1 for a set
    /// number out of range, else 0 once saved; the saved data is put in the set.
    /// </summary>
    private async Task<int> SaveTempDataPreset(Topic topic, Topic dataTopic, IEntity preset, int presetId, int maxPresetId,
        Func<IEntity, string> dataIdOf, Func<IEntity, IEntity?> inPreset)
    {
        if (presetId < 1 || presetId > maxPresetId)
        {
            return -1;
        }

        var dataId = dataIdOf(preset);
        for (var i = 1; i <= maxPresetId; i++)
        {
            if (mState.FindEntity(topic, i.ToString()) is { } holder && dataIdOf(holder) == dataId)
            {
                return i;
            }
        }

        await Publish(topic, presetId.ToString(), preset);
        if (mState.FindEntity(dataTopic, dataId) is { } data && inPreset(data) is { } tagged)
        {
            await Publish(dataTopic, dataId, tagged);
        }

        return 0;
    }

    private async Task ToggleTempDataPreset(Topic topic, int presetId, Func<IEntity, IEntity?> toggled)
    {
        if (mState.FindEntity(topic, presetId.ToString()) is { } preset && toggled(preset) is { } changed)
        {
            await Publish(topic, presetId.ToString(), changed);
        }
    }

    private async Task DeleteTempDataPreset(Topic topic, Topic dataTopic, int presetId, Func<IEntity, string?> dataIdOf)
    {
        if (mState.FindEntity(topic, presetId.ToString()) is { } preset && dataIdOf(preset) is { } dataId)
        {
            await Publish(topic, presetId.ToString(), null);
            await Publish(dataTopic, dataId, null);
        }
    }

    /// <summary>
    /// The ASDE-X and SAAB SAID track calls change only a track the hub holds.
    /// </summary>
    private Task AmendTrack<T>(Topic topic, string trackId, Func<T, T> amendment) where T : IEntity =>
        mState.FindEntity(topic, trackId) is T ? Amend(topic, trackId, amendment) : Task.CompletedTask;

    /// <summary>
    /// Tags the aircraft's track, the one held or else the one terminated; an aircraft with neither has
    /// no track to tag.
    /// </summary>
    private async Task TagTarget<T>(Topic topic, string aircraftId, Func<T, string> aircraftIdOf, Func<T, T> tagged) where T : IEntity
    {
        bool IsOurs(IEntity e) => e is T track && aircraftIdOf(track) == aircraftId;
        var id = mState.FindEntities(IsOurs).FirstOrDefault(e => e.Topic == topic).Id ?? mState.Revive(topic, IsOurs);
        if (id != null)
        {
            await Amend(topic, id, tagged);
        }
    }

    /// <summary>
    /// A suspended track takes the first coast list letter that no track of the topic holds.
    /// </summary>
    private Task SuspendTrack<T>(Topic topic, string trackId, Func<T, string?> coastListIdOf, Func<T, string, T> suspended) where T : IEntity
    {
        var used = mState.GetEntities(topic).OfType<T>().Select(coastListIdOf).ToList();
        var coastListId = Enumerable.Range('A', 26).Select(c => ((char)c).ToString()).First(l => !used.Contains(l));
        return AmendTrack<T>(topic, trackId, t => suspended(t, coastListId));
    }

    /// <summary>
    /// A terminated track is gone, with the entity feed's later versions of it, until its target is tagged.
    /// </summary>
    private async Task TerminateTrack(Topic topic, string trackId)
    {
        if (mState.FindEntity(topic, trackId) is { } track)
        {
            mState.Terminate(topic, trackId, track);
            await Publish(topic, trackId, null);
        }
    }

    private static IEntity WithVoiceType(IEntity entity, string aircraftId, VoiceType voiceType) => entity switch
    {
        AsdexTrackDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        SaabSaidTrackDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        GroundTargetDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        StarsTrackDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        EramTrackDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        TowerCabAircraftDto t when t.AircraftId == aircraftId => t with { VoiceType = voiceType },
        _ => entity
    };

    private async Task SendToOthers(string method, string text, Func<NetworkSession, bool> filter)
    {
        var sender = RequireSession();
        var recipients = mState.GetOtherSessions(Context.ConnectionId).Where(filter).Select(s => s.ConnectionId);
        await Clients.Clients(recipients).SendAsync(method, sender.Callsign, text);
    }

    private NetworkSession RequireSession() =>
        mState.GetSession(Context.ConnectionId) ?? throw new HubException("No session started.");

    private static Topic FlightPlanTopic(NetworkSession session) => new(TopicCategory.FlightPlans, session.Start.ArtccId);

    private static OpenPositionDto CreateOpenPosition(string id, Artcc artcc, Facility facility, Position position, StartSessionDto dto)
    {
        var radarFacility = artcc.DetermineRadarFacility(facility);
        var tcp = radarFacility?.StarsConfiguration?.Tcps.Find(t => t.Id == position.StarsConfiguration?.TcpId);
        var eramSector = radarFacility?.EramConfiguration?.Sectors.Find(s => s.Id == position.EramConfiguration?.SectorId);
        var sectorId = tcp?.SectorId ?? eramSector?.SectorId.ToString();
        var handoffString = tcp?.ToString() ?? sectorId;
        var type = facility.Type switch
        {
            FacilityType.Artcc => PositionType.Artcc,
            FacilityType.Tracon => PositionType.Tracon,
            FacilityType.NonAtct => PositionType.Other,
            _ => PositionType.Atct
        };
        return new OpenPositionDto(id, position.Callsign ?? "", position.Frequency > 0 ? position.Frequency : null,
            false, true, facility.Id, radarFacility?.Id, "", facility.Name, type, dto.Role, position.Name ?? "", tcp?.Subset,
            sectorId!, position.RadioName, dto.RealName, handoffString ?? "", handoffString == null ? [] : [handoffString],
            position.Id ?? "");
    }
}
