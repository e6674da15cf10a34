/*
 * Starts a hub server that replays saab.jsonl and connects a peer subscribed to QMR SAAB SAID
 * tracks, keyed by track id. It calls the hub's track methods and checks the tracks the peer then
 * holds.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Tests.Network;

namespace Quamerio.Nas.Tests.SaabSaid;

/// <summary>
/// The stand-in hub's SAAB SAID track calls on the tracks it replays from entities/saab.jsonl, each of
/// which the feed sends again every second.
/// </summary>
public class SaabSaidHubTests
{
    [Fact]
    public async Task TrackCalls_UnknownTrackIsLeftAlone_TerminatedStaysGone_RepeatedTagTagsItsTrackOnce_EditsStay()
    {
        using var server = new NasServerFixture("--entityFile=entities/saab.jsonl");
        // Entities that are not tracks get an empty key.
        await using var peer = await HubPeer.Connect(server, e => (e as SaabSaidTrackDto)?.Id ?? "", Topic.SaabSaidTracks("QMR"));
        await HubPeer.WaitUntil(() => peer.All<SaabSaidTrackDto>().Count == 3);

        // qmr-t9 is not among the three replayed tracks, so suspending and terminating it must
        // leave every track Associated.
        await peer.Hub.SuspendSaabSaidTrack("QMR", "qmr-t9");
        await peer.Hub.TerminateSaabSaidTrack("QMR", "qmr-t9");
        Assert.All(peer.All<SaabSaidTrackDto>(), t => Assert.Equal(SaabSaidTrackStatus.Associated, t.Status));

        await peer.Hub.TerminateSaabSaidTrack("QMR", "qmr-t3");
        // Waiting 1.5 s spans a resend, so a terminated track coming back would show up.
        await Task.Delay(1500);
        Assert.DoesNotContain(peer.All<SaabSaidTrackDto>(), t => t.AircraftId == "N123AB");

        // Tagging twice must still leave a single N123AB track, and the voice type and field edits
        // must survive the next resend.
        await peer.Hub.TagSaabSaidTarget("QMR", "N123AB");
        await peer.Hub.TagSaabSaidTarget("QMR", "N123AB");
        await peer.Hub.SetVoiceType("N123AB", VoiceType.ReceiveOnly);
        await peer.Hub.EditSaabSaidDbFields(new EditSaabSaidDbFieldsDto("QMR", "qmr-t3", "N123AB", "1200", "", "C172", null, "RW13", null));
        await Task.Delay(1500);
        var track = Assert.Single(peer.All<SaabSaidTrackDto>(), t => t.AircraftId == "N123AB");
        Assert.Equal(("qmr-t3", SaabSaidTrackStatus.ManuallyTagged, "N123AB", VoiceType.ReceiveOnly, (int?)1200, "RW13"),
            (track.Id, track.Status, track.Callsign, track.VoiceType, track.BeaconCode, track.Scratchpad1));
    }
}
