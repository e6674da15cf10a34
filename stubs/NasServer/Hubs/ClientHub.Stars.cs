// Stands in for the network's STARS command processing: the hub answers what a plain track store can
// (initiate/terminate control, handoffs, pointouts, scratchpads, leader directions, forced data blocks)
// on the tracks it holds, and "ILL FNCT" for the rest. What a command changes outlives the entity feed's
// later updates of the same track.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub
{
    private static readonly Regex sTcpRegex = new("^([1-9]?)([A-Z])(\\*?)$");
    private static readonly Regex sScratchpadRegex = new("^(\\+?)([A-Z0-9/]{1,4})$");

    public async Task<StarsCommandProcessingResultDto> ProcessStarsCommand(ProcessStarsCommandDto dto)
    {
        var session = RequireSession();
        var artcc = NetworkState.LoadArtcc(session.Start.ArtccId)!;
        var facility = artcc.FindFacility(dto.FromSector.FacilityId!);
        var ourTcp = facility?.StarsConfiguration?.Tcps.Find(t => t.Subset == dto.FromSector.Subset && t.SectorId == dto.FromSector.SectorId);
        if (facility == null || ourTcp == null)
        {
            return new("ILL POS", $"No STARS position {dto.FromSector}.");
        }

        var topic = Topic.StarsTracks(facility.Id);
        var track = dto.ClickedItem1?.TrackId is { } id ? mState.FindEntity(topic, id) as StarsTrackDto : null;
        if (track == null)
        {
            return new(dto.ClickedItem1 == null ? "FORMAT" : "NO TRK", null);
        }

        var us = new TrackOwner(session.Callsign, facility.Id, ourTcp.Subset, ourTcp.SectorId, TrackOwnerType.Stars);
        var parameters = dto.ParameterString.Trim();
        var (updated, error) = dto.Type switch
        {
            StarsCommandType.InitiateControl when track.Owner == null || track.Owner.Matches(dto.FromSector) =>
                (track with { Owner = us, HandoffPeer = null }, null),
            StarsCommandType.InitiateControl => (null, "ILL TRK"),
            StarsCommandType.TerminateControl when track.Owner?.Matches(dto.FromSector) == true =>
                (track with { Owner = null, HandoffPeer = null, Pointout = null }, null),
            StarsCommandType.TerminateControl => (null, "ILL TRK"),
            StarsCommandType.Handoff or StarsCommandType.Implied when parameters == "" =>
                Slew(track, us, ourTcp, dto.Type == StarsCommandType.Handoff),
            StarsCommandType.Handoff or StarsCommandType.Implied when sTcpRegex.Match(parameters) is { Success: true } m
                                                                        && FindTcp(facility, ourTcp, m) is { } tcp =>
                HandoffOrPointout(track, ourTcp, tcp, facility.Id, m.Groups[3].Value == "*"),
            StarsCommandType.Handoff => (null, "ILL POS"),
            StarsCommandType.Implied when parameters.Length == 1 && char.IsAsciiDigit(parameters[0]) && parameters != "0" =>
                (WithSharedState(track, ourTcp, s => s with { LeaderDirection = LeaderDirectionOf(parameters[0], dto.InvertNumericKeypad) }), null),
            StarsCommandType.Implied when parameters == "." => (track with { Scratchpad1 = null, WasScratchpad1Cleared = true }, null),
            StarsCommandType.Implied when sScratchpadRegex.Match(parameters) is { Success: true } m => m.Groups[1].Value == "+"
                ? (track with { Scratchpad2 = m.Groups[2].Value }, null)
                : (track with { Scratchpad1 = m.Groups[2].Value, WasScratchpad1Cleared = false }, null),
            StarsCommandType.Implied => (null, "FORMAT"),
            _ => ((StarsTrackDto?)null, "ILL FNCT"),
        };

        if (updated == null)
        {
            return new(error, $"{dto.Type} {parameters} on {track.AircraftId}: {error}");
        }

        await PublishEdited(topic, updated);
        return new(null, null);
    }

    public async Task UpdateStarsSharedTrackState(UpdateStarsSharedTrackStateDto dto)
    {
        var topic = Topic.StarsTracks(dto.FacilityId);
        if (mState.FindEntity(topic, dto.TrackId) is StarsTrackDto track)
        {
            var state = new StarsTrackSharedState(dto.ForceFdb, dto.IsHighlighted, dto.LeaderDirection, dto.IsQueriedUntil,
                dto.WasPreviouslyOwned, (Quamerio.Nas.Messaging.Entities.StarsTpaType)dto.TpaType, dto.TpaSize,
                dto.IsRecentlyAcceptedIncomingPointout);
            await PublishEdited(topic, track with { SharedState = new(track.SharedState ?? []) { [dto.TcpId] = state } });
        }
    }

    /// <summary>
    /// A slew with nothing typed accepts a handoff or pointout to us, retracts our own handoff (HND OFF
    /// only) or else toggles the full data block.
    /// </summary>
    private static (StarsTrackDto?, string?) Slew(StarsTrackDto track, TrackOwner us, Tcp ourTcp, bool isHandoffKey)
    {
        if (track.HandoffPeer?.Matches(us.FacilityId!, ourTcp) == true)
        {
            return (track with { Owner = us, HandoffPeer = null }, null);
        }

        if (track.Pointout is { IsPending: true } pointout && pointout.Recipient.Id == ourTcp.Id)
        {
            return (track with { Pointout = pointout with { Status = StarsPointoutStatus.Accepted } }, null);
        }

        if (isHandoffKey)
        {
            return track.HandoffPeer != null && track.Owner?.Matches(us.FacilityId!, ourTcp) == true
                ? (track with { HandoffPeer = null }, null)
                : (null, "ILL TRK");
        }

        var forceFdb = track.SharedState?.GetValueOrDefault(ourTcp.Id)?.ForceFdb ?? false;
        return (WithSharedState(track, ourTcp, s => s with { ForceFdb = !forceFdb }), null);
    }

    private static (StarsTrackDto?, string?) HandoffOrPointout(StarsTrackDto track, Tcp ourTcp, Tcp tcp, string facilityId, bool isPointout)
    {
        if (track.Owner?.Matches(facilityId, ourTcp) != true)
        {
            return (null, "ILL TRK");
        }

        if (tcp.Id == ourTcp.Id)
        {
            return (null, "ILL POS");
        }

        return isPointout
            ? (track with { Pointout = new StarsPointout(tcp, StarsPointoutStatus.Pending) }, null)
            : (track with { HandoffPeer = new TrackOwner("", facilityId, tcp.Subset, tcp.SectorId, TrackOwnerType.Stars) }, null);
    }

    /// <summary>
    /// "F" is sector F of our own subset, "2F" sector F of subset 2.
    /// </summary>
    private static Tcp? FindTcp(Facility facility, Tcp ourTcp, Match match)
    {
        var subset = match.Groups[1].Value == "" ? ourTcp.Subset : int.Parse(match.Groups[1].Value);
        return facility.StarsConfiguration!.Tcps.Find(t => t.Subset == subset && t.SectorId == match.Groups[2].Value);
    }

    private static LeaderDirection LeaderDirectionOf(char digit, bool invert)
    {
        var value = digit - '0';
        // An inverted keypad has 1-3 on top: swap the top and bottom rows.
        return (LeaderDirection)(!invert ? value : value <= 3 ? value + 6 : value >= 7 ? value - 6 : value);
    }

    private static StarsTrackDto WithSharedState(StarsTrackDto track, Tcp tcp,
        Func<StarsTrackSharedState, StarsTrackSharedState> change)
    {
        var state = track.SharedState?.GetValueOrDefault(tcp.Id) ?? new StarsTrackSharedState(null, null, null, null, null, null, null, null);
        return track with { SharedState = new(track.SharedState ?? []) { [tcp.Id] = change(state) } };
    }

    private async Task PublishEdited(Topic topic, StarsTrackDto track)
    {
        StarsTrackEdits.Keep(track);
        await Publish(topic, track.Id, track);
    }
}

/// <summary>
/// The command-set parts of each edited track, laid over the entity feed's later updates of it.
/// </summary>
public static class StarsTrackEdits
{
    private static readonly ConcurrentDictionary<string, StarsTrackDto> sEdited = new();

    public static void Keep(StarsTrackDto track) => sEdited[track.Id] = track;

    public static IEntity? Apply(IEntity? entity) =>
        entity is StarsTrackDto track && sEdited.TryGetValue(track.Id, out var edited)
            ? track with
            {
                Owner = edited.Owner, HandoffPeer = edited.HandoffPeer, Pointout = edited.Pointout,
                Scratchpad1 = edited.Scratchpad1, Scratchpad2 = edited.Scratchpad2,
                WasScratchpad1Cleared = edited.WasScratchpad1Cleared, SharedState = edited.SharedState
            }
            : entity;
}
