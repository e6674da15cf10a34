/*
 * Drives ASDE-X hub calls against a local NAS server fixture that replays an entity file. A hub
 * peer subscribes to QMR tracks and targets, keying tracks by id and targets by aircraft id. The
 * test waits until three of each have arrived. It then suspends and unsuspends tracks to check
 * coast list letters, and toggles and clears alert inhibits on targets.
 */
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Tests.Network;

namespace Quamerio.Nas.Tests.Asdex;

/// <summary>
/// The stand-in hub's ASDE-X track and alert calls on the tracks and targets it replays from
/// entities/asdex.jsonl (targets each second, tracks every five).
/// </summary>
public class AsdexHubTests
{
    [Fact]
    public async Task SuspendedTracksTakeFreeCoastListLetters_AlertInhibitTogglesAndEnableAllClears()
    {
        using var server = new NasServerFixture("--entityFile=entities/asdex.jsonl");
        await using var peer = await HubPeer.Connect(server, e => (e as AsdexTrackDto)?.Id ?? (e as AsdexTargetDto)?.AircraftId ?? "",
            Topic.AsdexTracks("QMR"), Topic.AsdexTargets("QMR"));
        await HubPeer.WaitUntil(() => peer.All<AsdexTrackDto>().Count == 3 && peer.All<AsdexTargetDto>().Count == 3);
        AsdexTrackDto Track(string id) => peer.All<AsdexTrackDto>().Single(t => t.Id == id);
        bool Inhibited(string aircraftId) => peer.All<AsdexTargetDto>().Single(t => t.AircraftId == aircraftId).AlertsInhibited;

        // T1 is suspended first and then released. The asserts show T2 keeps B, while T3 takes A,
        // freed by T1: a suspended track gets the first free letter.
        await peer.Hub.SuspendAsdexTrack("QMR", "T1");
        await peer.Hub.SuspendAsdexTrack("QMR", "T2");
        await peer.Hub.UnsuspendAsdexTrack("QMR", "T1");
        await peer.Hub.SuspendAsdexTrack("QMR", "T3");
        await HubPeer.WaitUntil(() => Track("T3").CoastListId != null);
        Assert.Equal((AsdexTrackStatus.Associated, (string?)null), (Track("T1").Status, Track("T1").CoastListId));
        Assert.Equal((AsdexTrackStatus.Suspended, "B"), (Track("T2").Status, Track("T2").CoastListId));
        Assert.Equal("A", Track("T3").CoastListId);

        await peer.Hub.InhibitAsdexAlerts("QMR", "AAL123");
        await peer.Hub.InhibitAsdexAlerts("QMR", "DAL456");
        // Inhibiting DAL456 a second time turns the inhibit off again.
        await peer.Hub.InhibitAsdexAlerts("QMR", "DAL456");
        // The wait lets the next replayed target updates carry the inhibit state before it is
        // read.
        await Task.Delay(1500);
        Assert.Equal((true, false), (Inhibited("AAL123"), Inhibited("DAL456")));
        // Enable-all clears the inhibit on every QMR target, including AAL123.
        await peer.Hub.EnableAllAsdexAlerts("QMR");
        await HubPeer.WaitUntil(() => !Inhibited("AAL123"));
    }
}
