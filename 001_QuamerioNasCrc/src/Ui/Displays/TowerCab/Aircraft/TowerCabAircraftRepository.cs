/*
 * Keeps an in-memory table of tower-cab aircraft for one facility, fed by an entity subscription
 * opened when the display loads. Incoming DTOs update known entries or create new ones, deriving
 * airline code and icon at creation. Event handlers clear the table on disconnect, report known
 * ids and, on a primary display, fill in target context.
 */
using System.Text.RegularExpressions;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.AircraftSpecs;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public partial class TowerCabAircraftRepository : ITowerCabAircraftRepository, IDisposable
{
    private readonly TowerCabDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly IAircraftSpecRepository mAircraftSpecRepository;

    private TowerCabDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Keyed by AircraftId; subscription callbacks and event handlers all read and write it.
    /// </summary>
    private readonly Dictionary<string, TowerCabAircraft> mAircraft = [];

    private bool mIsDisposed;

    public TowerCabAircraftRepository(TowerCabDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager,
        IAircraftSpecRepository aircraftSpecRepository)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mAircraftSpecRepository = aircraftSpecRepository;

        // Registering in the display's event scope routes the HandleEvent calls here; Dispose
        // undoes it.
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    private Networking.EntitySubscription? mAircraftSubscription;

    public async void HandleEvent(DisplayLoaded _)
    {
        // Full updates may create aircraft; the non-critical callback only touches aircraft
        // already known.
        mAircraftSubscription = await mEntitySubscriptionManager.SubscribeToEntities<TowerCabAircraftDto>(
            Topic.TowerCabAircraft(mDisplayContext.Facility.Id),
            aircraft => ReceiveAircraft(aircraft, false), aircraft => ReceiveAircraft(aircraft, true),
            DeleteAircraft);
    }

    public void HandleEvent(Disconnected _)
    {
        mAircraft.Clear();
    }

    /// <summary>
    /// Appends every known aircraft id to the list carried by the event.
    /// </summary>
    public void HandleEvent(KnownAircraftIdsRequested evt)
    {
        foreach (string callsign in mAircraft.Keys)
            evt.AircraftIds.Add(callsign);
    }

    public void HandleEvent(TargetContextRequested evt)
    {
        // Only a primary display answers, and an unknown aircraft leaves the context untouched.
        if (!mDisplayContext.Settings.IsPrimary)
            return;

        var aircraft = Get(evt.AircraftId);
        if (aircraft is null)
            return;

        // An existing context keeps its own values; only a null track, altitude or airport is
        // filled, each through a with-copy, and the track only if the aircraft has one.
        if (evt.Context is not null)
        {
            if (evt.Context.TrueGroundTrack is null && aircraft.TrueGroundTrack is not null)
                evt.Context = evt.Context with { TrueGroundTrack = aircraft.TrueGroundTrack.Value };
            if (evt.Context.Altitude is null)
                evt.Context = evt.Context with { Altitude = Convert.ToInt32(aircraft.AltitudeTrue) };
            if (evt.Context.AirportId is null)
                evt.Context = evt.Context with { AirportId = mDisplayContext.Facility.Id };
        }
        else
        {
            evt.Context = new TargetContext(aircraft.AircraftId, aircraft.Location, aircraft.TrueGroundTrack,
                Convert.ToInt32(aircraft.AltitudeTrue), null, mDisplayContext.Facility.Id);
        }
    }

    /// <summary>
    /// A known id is always updated; an unknown id is added only for a full update, so a
    /// non-critical update for an unseen aircraft is dropped.
    /// </summary>
    private void ReceiveAircraft(TowerCabAircraftDto dto, bool isNonCriticalUpdate)
    {
        var ac = mAircraft.GetValueOrDefault(dto.AircraftId);
        if (ac is not null)
            UpdateAircraft(ac, dto);
        else if (!isNonCriticalUpdate)
            AddAircraft(dto);
    }

    private void AddAircraft(TowerCabAircraftDto dto)
    {
        var airlineCode = GetAirlineCode(dto.AircraftId);
        var icon = GetAircraftIcon(dto.TypeCode);
        var ac = new TowerCabAircraft(dto, airlineCode, icon, DisplaySettings.LeaderDirection, DisplaySettings.LeaderLength);
        // Add would throw on a duplicate id, but ReceiveAircraft calls this only after finding no
        // entry.
        mAircraft.Add(ac.AircraftId, ac);
    }

    private void UpdateAircraft(TowerCabAircraft aircraft, TowerCabAircraftDto dto)
    {
        // Compared before Update, while the aircraft still holds its old type code.
        if (aircraft.TypeCode != dto.TypeCode)
            aircraft.Icon = GetAircraftIcon(dto.TypeCode);

        aircraft.Update(dto);
    }

    /// <summary>
    /// Takes three leading capitals followed by a digit, e.g. "ABC123" gives "ABC", while "N123AB"
    /// or "ABCD1" gives an empty string.
    /// </summary>
    private static string GetAirlineCode(string aircraftId)
    {
        if (RegexUtils.IsMatch(aircraftId, AirlineCodeRegex(), out var match))
            return match.Groups["AirlineCode"].Value;

        return "";
    }

    [GeneratedRegex("^(?<AirlineCode>[A-Z]{3})\\d")]
    private static partial Regex AirlineCodeRegex();

    /// <summary>
    /// Checked in GetAircraftIcon only after the spec rules fail; matching is exact and
    /// case-sensitive.
    /// </summary>
    private static readonly string[] TAIL_MOUNTED_JETS =
    [
        "B712", "E135", "E145", "CRJ1", "CRJ2", "CRJ7", "CRJ9", "CRJX", "SF50", "E50P",
        "E55P", "C25A", "C25B", "C25C", "C25M", "C500", "C501", "C510", "C525", "C526",
        "C550", "C551", "C55B", "C560", "C56X", "C650", "C680", "C68A", "C700", "C750",
        "HDJT", "PRM1", "BE40", "BE4W", "LJ24", "LJ25", "LJ28", "LJ31", "LJ35", "LJ40",
        "LJ45", "LJ55", "LJ60", "LJ70", "LJ75", "LJ85", "PC24", "GLF2", "GLF3", "GLF4",
        "GLF5", "GLF6", "F900", "F10", "F20", "FA50", "FA7X", "FA8X", "F2TH", "CL30",
        "CL35", "CL60", "E550", "E545", "EA40", "EA50"
    ];
}
