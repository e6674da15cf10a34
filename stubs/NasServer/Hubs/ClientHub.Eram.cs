// Stands in for the network's ERAM message processing: answers the ERAM messages a controller enters
// (ProcessEramMessage) and the ERAM settings calls from the tracks, data blocks and flight plans the
// server holds. What a controller sets is kept as an amendment, so it stays on the aircraft when the
// entity feed sends it again.
using System.Text.Json;
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Commands;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public partial class ClientHub
{
    private static readonly HashSet<string> sEramCommands = ["QQ", "QZ", "QS", "QU", "QF", "LF"];
    private static readonly Lazy<Dictionary<string, GeoPoint>> sNavPoints = new(LoadNavPoints);

    private record EramContext(Topic Tracks, Topic DataBlocks, Topic FlightPlans, Topic RouteLines, Topic CrrGroups, Topic SectorConfiguration);

    public async Task<EramMessageProcessingResultDto> ProcessEramMessage(ProcessEramMessageDto dto)
    {
        var eram = GetEramContext();
        if (eram == null)
        {
            return Reject("NOT AN ERAM POSITION");
        }

        var words = new List<string>();
        var aircraft = new List<string>();
        GeoPoint? location = null;
        foreach (var element in dto.Elements)
        {
            if (element.Text is { } text)
            {
                words.Add(text.ToUpperInvariant());
            }
            else if ((element.FdbTrack ?? element.CdbTrack ?? element.PairedBeaconTarget ?? element.UnpairedBeaconTarget ?? element.PrimaryTargetSymbol) is { } picked)
            {
                aircraft.Add(picked);
            }
            else
            {
                location = element.Location;
            }
        }

        var command = words.Count > 0 && sEramCommands.Contains(words[0]) ? words[0] : null;
        var args = command == null ? words : words.Skip(1).ToList();
        // A typed aircraft ID or CID ends the message, after the command's own fields; LF takes several.
        while (args.Count > (command == "LF" ? 1 : 0) && (aircraft.Count == 0 || command == "LF")
               && FindAircraftId(eram, args[^1]) is { } typed)
        {
            aircraft.Insert(0, typed);
            args.RemoveAt(args.Count - 1);
        }

        if (command == "LF")
        {
            return await ProcessCrrGroup(eram, args, aircraft, location);
        }

        if (aircraft.Count == 0)
        {
            return Reject(args.Count > 0 && command != null ? $"FLID {args[^1]} NOT FOUND" : command == null ? "INVALID MESSAGE TYPE" : "MESSAGE TOO SHORT");
        }

        var aircraftId = aircraft[0];
        return command switch
        {
            null when args.Count == 0 => await ToggleFullDataBlock(eram, aircraftId),
            null => Reject("INVALID MESSAGE TYPE"),
            "QQ" => await ProcessInterimAltitude(eram, aircraftId, args),
            "QZ" => await ProcessAssignedAltitude(eram, aircraftId, args),
            "QS" => await ProcessFourthLine(eram, aircraftId, args),
            "QU" => await ProcessRouteLine(eram, aircraftId, args),
            _ => ReadOutFlightPlan(eram, aircraftId)
        };
    }

    public async Task SetEramSectorConfiguration(EramSectorConfigurationDto configuration)
    {
        if (GetEramContext() is { } eram)
        {
            await Publish(eram.SectorConfiguration, eram.SectorConfiguration.SectorId!, configuration);
        }
    }

    public async Task ToggleEramDwellLock(string aircraftId)
    {
        if (GetEramContext() is { } eram && mState.FindEntity(eram.DataBlocks, aircraftId) is EramDataBlockDto dataBlock)
        {
            var isLocked = !dataBlock.IsDwellLocked;
            await Amend<EramDataBlockDto>(eram.DataBlocks, aircraftId, d => d with { IsDwellLocked = isLocked });
        }
    }

    public async Task SetEramCrrGroupColor(string label, CrrColor color)
    {
        if (GetEramContext() is { } eram && mState.FindEntity(eram.CrrGroups, label) is EramCrrGroupDto group)
        {
            await Publish(eram.CrrGroups, label, group with { Color = color });
        }
    }

    /// <summary>
    /// A group with aircraft is emptied; an empty group is deleted.
    /// </summary>
    public async Task ClearOrDeleteEramCrrGroup(string label)
    {
        if (GetEramContext() is not { } eram)
        {
            return;
        }

        var members = mState.GetEntities(eram.DataBlocks).OfType<EramDataBlockDto>().Where(d => d.CrrGroup == label).ToList();
        foreach (var member in members)
        {
            await Amend<EramDataBlockDto>(eram.DataBlocks, member.Id, d => d with { CrrGroup = null });
        }

        if (members.Count == 0)
        {
            await Publish(eram.CrrGroups, label, null);
        }
    }

    public async Task ClearEramPointout(string aircraftId, string pointoutId)
    {
        if (GetEramContext() is { } eram)
        {
            await Amend<EramTrackDto>(eram.Tracks, aircraftId, t => t with { Pointouts = t.Pointouts.Where(p => p.Id != pointoutId).ToList() });
        }
    }

    private EramContext? GetEramContext()
    {
        var session = RequireSession();
        var artcc = NetworkState.LoadArtcc(session.Start.ArtccId);
        if (artcc?.FindPosition(session.Start.PositionId) is not ({ } facilityId, { EramConfiguration.SectorId: { } sectorId }))
        {
            return null;
        }

        return new EramContext(Topic.EramTracks(facilityId), Topic.EramDataBlocks(facilityId, sectorId),
            new Topic(TopicCategory.FlightPlans, session.Start.ArtccId), new Topic(TopicCategory.EramRouteLines, facilityId, sectorId),
            Topic.EramCrrGroups(facilityId, sectorId), Topic.EramSectorConfiguration(facilityId, sectorId));
    }

    private string? FindAircraftId(EramContext eram, string word)
    {
        if (mState.FindEntity(eram.Tracks, word) != null || mState.FindEntity(eram.DataBlocks, word) != null)
        {
            return word;
        }

        return mState.GetEntities(eram.FlightPlans).OfType<FlightPlanDto>().FirstOrDefault(f => f.Cid == word || f.AircraftId == word)?.AircraftId;
    }

    private async Task<EramMessageProcessingResultDto> ToggleFullDataBlock(EramContext eram, string aircraftId)
    {
        if (mState.FindEntity(eram.DataBlocks, aircraftId) is not EramDataBlockDto { Format: EramDataBlockFormat.Fdb or EramDataBlockFormat.PairedLdb } dataBlock)
        {
            return Reject("NO FLIGHT PLAN");
        }

        var format = dataBlock.Format == EramDataBlockFormat.Fdb ? EramDataBlockFormat.PairedLdb : EramDataBlockFormat.Fdb;
        await Amend<EramDataBlockDto>(eram.DataBlocks, aircraftId, d => d with { Format = format });
        return Accept(format == EramDataBlockFormat.Fdb ? "FDB DISPLAYED" : "LDB DISPLAYED", aircraftId);
    }

    /// <summary>
    /// QQ ### sets the interim altitude, QQ L### a local interim and QQ P### a procedure altitude; QQ
    /// alone clears the interim and QQ L the local interim.
    /// </summary>
    private async Task<EramMessageProcessingResultDto> ProcessInterimAltitude(EramContext eram, string aircraftId, List<string> args)
    {
        if (mState.FindEntity(eram.Tracks, aircraftId) == null)
        {
            return Reject("NO TRACK");
        }

        var match = Regex.Match(args.FirstOrDefault() ?? "", @"^([LP]?)(\d{3})?$");
        if (args.Count > 1 || !match.Success || match.Groups[1].Value == "P" && !match.Groups[2].Success)
        {
            return Reject("ALT FORMAT");
        }

        int? altitude = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : null;
        Func<EramTrackDto, EramTrackDto> amendment = match.Groups[1].Value switch
        {
            "L" => t => t with { LocalInterimAltitude = altitude },
            "P" => t => t with { ProcedureAltitude = altitude },
            _ => t => t with { InterimAltitude = altitude }
        };
        await Amend(eram.Tracks, aircraftId, amendment);
        return Accept(altitude == null ? "INTERIM ALT DELETED" : "INTERIM ALT", aircraftId);
    }

    private async Task<EramMessageProcessingResultDto> ProcessAssignedAltitude(EramContext eram, string aircraftId, List<string> args)
    {
        if (args.Count != 1 || !Regex.IsMatch(args[0], @"^\d{3}$"))
        {
            return Reject("ALT FORMAT");
        }

        var altitude = int.Parse(args[0]);
        await Amend<FlightPlanDto>(eram.FlightPlans, aircraftId, f => f with
        {
            Altitude = args[0],
            ParsedAltitude = new ParsedAltitude(args[0], altitude, null, false, false, false)
        });
        await Amend<EramTrackDto>(eram.Tracks, aircraftId, t => t with { InterimAltitude = null });
        return Accept("ASSIGNED ALT", aircraftId);
    }

    /// <summary>
    /// QS ###/ assigns a heading, QS /### a speed, QS with the delta character free text, QS * clears
    /// all three and QS alone shows or hides the fourth line.
    /// </summary>
    private async Task<EramMessageProcessingResultDto> ProcessFourthLine(EramContext eram, string aircraftId, List<string> args)
    {
        if (args.Count == 0)
        {
            if (mState.FindEntity(eram.DataBlocks, aircraftId) is not EramDataBlockDto dataBlock)
            {
                return Reject("NO FLIGHT PLAN");
            }

            var suppress = !dataBlock.SuppressFourthLine;
            await Amend<EramDataBlockDto>(eram.DataBlocks, aircraftId, d => d with { SuppressFourthLine = suppress });
            return Accept("HSF UPDATE", aircraftId);
        }

        var text = string.Join(" ", args);
        Func<EramTrackDto, EramTrackDto>? amendment = text switch
        {
            "*" => t => t with { AssignedHeading = null, AssignedSpeed = null, Scratchpad = null },
            _ when text[0] == (char)EramChar.Delta => t => t with { Scratchpad = text[1..] },
            _ when Regex.Match(text, @"^(\w{1,4})/$") is { Success: true } m => t => t with { AssignedHeading = m.Groups[1].Value },
            _ when Regex.Match(text, @"^/(\w{1,4})$") is { Success: true } m => t => t with { AssignedSpeed = m.Groups[1].Value },
            _ => null
        };
        if (amendment == null)
        {
            return Reject("FORMAT");
        }

        await Amend(eram.Tracks, aircraftId, amendment);
        return Accept("4TH LINE UPDATE", aircraftId);
    }

    /// <summary>
    /// QU shows or removes the route line to the destination, QU /## a line of that many minutes
    /// along the track, and QU FIX clears the aircraft direct to a fix on its route.
    /// </summary>
    private async Task<EramMessageProcessingResultDto> ProcessRouteLine(EramContext eram, string aircraftId, List<string> args)
    {
        if (mState.FindEntity(eram.Tracks, aircraftId) is not EramTrackDto track)
        {
            return Reject("NO TRACK");
        }

        var flightPlan = mState.FindEntity(eram.FlightPlans, aircraftId) as FlightPlanDto;
        var route = flightPlan == null ? [] : flightPlan.Route.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append(flightPlan.Destination).ToList();
        if (args.Count == 0)
        {
            if (mState.FindEntity(eram.RouteLines, aircraftId) != null)
            {
                await Publish(eram.RouteLines, aircraftId, null);
                return Accept("ROUTE DISPLAY OFF", aircraftId);
            }

            var points = RoutePointsAhead(track, route);
            if (points.Count < 2)
            {
                return Reject("NO ROUTE");
            }

            await Publish(eram.RouteLines, aircraftId, new EramRouteLineDto(aircraftId, points, true));
            return Accept("ROUTE DISPLAY", aircraftId);
        }

        if (Regex.Match(args[0], @"^/(\d{1,2})$") is { Success: true } minutes && args.Count == 1)
        {
            if (track.GroundSpeed is not > 0 || track.GroundTrack is not { } groundTrack)
            {
                return Reject("NO TRACK VELOCITY");
            }

            var distance = track.GroundSpeed.Value / 60.0 * int.Parse(minutes.Groups[1].Value) / 60.0;
            var end = track.Location.AddVector(distance, groundTrack, track.Location.LongitudeScalingFactor());
            await Publish(eram.RouteLines, aircraftId, new EramRouteLineDto(aircraftId, [track.Location, end], false));
            return Accept("ROUTE DISPLAY", aircraftId);
        }

        var fixIndex = route.IndexOf(args[0]);
        if (args.Count != 1 || flightPlan == null || fixIndex < 0 || !sNavPoints.Value.ContainsKey(args[0]))
        {
            return Reject($"{args[0]} NOT IN ROUTE");
        }

        var newRoute = string.Join(" ", route.Skip(fixIndex).SkipLast(1));
        await Amend<FlightPlanDto>(eram.FlightPlans, aircraftId, f => f with { Route = newRoute });
        await Publish(eram.RouteLines, aircraftId, new EramRouteLineDto(aircraftId, RoutePointsAhead(track, route.Skip(fixIndex).ToList()), true));
        return Accept("ROUTE AMENDED", aircraftId);
    }

    private EramMessageProcessingResultDto ReadOutFlightPlan(EramContext eram, string aircraftId)
    {
        if (mState.FindEntity(eram.FlightPlans, aircraftId) is not FlightPlanDto f)
        {
            return Reject("NO FLIGHT PLAN");
        }

        var response = $"{f.AircraftId} {f.Cid} {f.AircraftType}/{f.FaaEquipmentSuffix} {f.AssignedBeaconCode:0000} {f.Speed} {f.Departure} {f.Altitude} {f.Route} {f.Destination}";
        return new EramMessageProcessingResultDto(true, ["ACCEPT", "FP READOUT", aircraftId], response);
    }

    /// <summary>
    /// LF label with a location places the group there; with aircraft it adds each one not in the
    /// group and removes each one in it, creating the group at the first aircraft when new.
    /// </summary>
    private async Task<EramMessageProcessingResultDto> ProcessCrrGroup(EramContext eram, List<string> args, List<string> aircraft, GeoPoint? location)
    {
        if (args.Count != 1 || !Regex.IsMatch(args[0], @"^[A-Z0-9]{1,5}$") || aircraft.Count == 0 && location == null)
        {
            return Reject("FORMAT");
        }

        var label = args[0];
        var group = mState.FindEntity(eram.CrrGroups, label) as EramCrrGroupDto;
        location ??= group?.Location ?? (mState.FindEntity(eram.Tracks, aircraft[0]) as EramTrackDto)?.Location;
        if (location == null)
        {
            return Reject("NO TRACK");
        }

        await Publish(eram.CrrGroups, label, (group ?? new EramCrrGroupDto(label, CrrColor.Olive, location)) with { Location = location });
        foreach (var aircraftId in aircraft)
        {
            var crrGroup = (mState.FindEntity(eram.DataBlocks, aircraftId) as EramDataBlockDto)?.CrrGroup == label ? null : label;
            await Amend<EramDataBlockDto>(eram.DataBlocks, aircraftId, d => d with { CrrGroup = crrGroup });
        }

        return Accept("CRR UPDATE", label);
    }

    /// <summary>
    /// The track's position and then each named fix of the route, starting at the first one ahead of the
    /// track's ground track.
    /// </summary>
    private static List<GeoPoint> RoutePointsAhead(EramTrackDto track, List<string> route)
    {
        var fixes = route.Select(r => sNavPoints.Value.GetValueOrDefault(r)).OfType<GeoPoint>().ToList();
        var heading = track.GroundTrack ?? 0;
        var ahead = fixes.SkipWhile(f => Math.Abs((track.Location.BearingTo(f) - heading + 540) % 360 - 180) > 90);
        return [track.Location, .. ahead];
    }

    private async Task Amend<T>(Topic topic, string id, Func<T, T> amendment) where T : IEntity
    {
        mState.AddAmendment(topic, id, e => e is T entity ? amendment(entity) : e);
        if (mState.FindEntity(topic, id) is { } current)
        {
            await Publish(topic, id, mState.Amend(topic, id, current));
        }
    }

    private static EramMessageProcessingResultDto Accept(params string[] feedback) => new(true, ["ACCEPT", .. feedback], null);

    private static EramMessageProcessingResultDto Reject(string reason) => new(false, ["REJECT", reason], null);

    private static Dictionary<string, GeoPoint> LoadNavPoints()
    {
        using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "navdata.json")));
        var points = new Dictionary<string, GeoPoint>();
        GeoPoint Location(JsonElement e) => new(e.GetProperty("location").GetProperty("lat").GetDouble(), e.GetProperty("location").GetProperty("lon").GetDouble());
        foreach (var fix in json.RootElement.GetProperty("fixes").EnumerateArray())
        {
            points[fix.GetProperty("id").GetString()!] = Location(fix);
        }

        foreach (var airport in json.RootElement.GetProperty("airports").EnumerateArray())
        {
            points[airport.GetProperty("faaId").GetString()!] = Location(airport);
            points[airport.GetProperty("icaoId").GetString()!] = Location(airport);
        }

        return points;
    }
}

public partial class NetworkState
{
    private readonly Dictionary<(Topic, string), Func<IEntity, IEntity>> mAmendments = [];

    public List<IEntity> GetEntities(Topic topic)
    {
        lock (mLock)
        {
            return mEntities.GetValueOrDefault(topic)?.Values.ToList() ?? [];
        }
    }

    /// <summary>
    /// Applied after the entity's earlier amendments to every later version stored under the id.
    /// </summary>
    public void AddAmendment(Topic topic, string id, Func<IEntity, IEntity> amendment)
    {
        lock (mLock)
        {
            var earlier = mAmendments.GetValueOrDefault((topic, id));
            mAmendments[(topic, id)] = earlier == null ? amendment : e => amendment(earlier(e));
        }
    }

    /// <summary>
    /// Null for a terminated entity.
    /// </summary>
    public IEntity? Amend(Topic topic, string id, IEntity entity)
    {
        lock (mLock)
        {
            return mTerminated.ContainsKey((topic, id)) ? null
                : mAmendments.TryGetValue((topic, id), out var amendment) ? amendment(entity) : entity;
        }
    }
}
