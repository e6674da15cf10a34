/*
 * Builds one tower list on each render. It picks the list's type, size and location from the
 * preference set by index. It keeps associated tracks within the configured range whose flight
 * plan destination resolves to the configured airport, then writes the nearest ones as lines for
 * the base SystemList render. Repository data is read fresh on each call, so nothing is carried
 * between frames except the base title and lines.
 */
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Arrivals to the airport of one of the area's tower lists (index 0 to 2), nearest first.
/// </summary>
public class SystemListTower : SystemList, IDisplayElement
{
    private readonly int mIndex;
    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly INavDataRepository mNavDataRepository;

    public SystemListTower(StarsDisplayContext displayContext, int index, ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository, INavDataRepository navDataRepository) : base(displayContext)
    {
        mIndex = index;
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mNavDataRepository = navDataRepository;
    }

    public void Render()
    {
        // Any index other than 0 or 1 falls to the third list, so index 5 would read Tower3
        // preferences; the configuration count check below then hides it.
        var (type, size, location) = mIndex switch
        {
            0 => (SystemListTypes.Tower1, CurrentPrefSet.TowerList1Size, CurrentPrefSet.TowerList1Location),
            1 => (SystemListTypes.Tower2, CurrentPrefSet.TowerList2Size, CurrentPrefSet.TowerList2Location),
            _ => (SystemListTypes.Tower3, CurrentPrefSet.TowerList3Size, CurrentPrefSet.TowerList3Location),
        };

        var configs = mDisplayContext.Area.TowerListConfigurations;
        // Returning here leaves mTitle and mLines untouched. A hidden list, or an index with no
        // configuration, draws nothing.
        if (!CurrentPrefSet.VisibleLists.IsSet(type) || mIndex >= configs.Count)
        {
            return;
        }

        var config = configs[mIndex];
        mTitle = $"{config.AirportId} TOWER";
        mLines.Clear();

        var arrivals = new List<(Track Track, FlightPlan FlightPlan)>();
        foreach (var track in mTrackRepository.GetAll())
        {
            // A track counts only when it is associated, has a distance to its destination airport
            // and is within config.Range; a null distance fails the pattern and is skipped.
            if (!track.IsAssociated || track.DistanceToDestinationAirport is not { } distance || distance > config.Range)
            {
                continue;
            }

            var flightPlan = mFlightPlanRepository.Get(track.AircraftId);
            // The plan's destination is looked up in nav data and compared by its FaaId. A plan
            // that is missing, or a destination nav data does not know, never matches.
            if (flightPlan is not null && mNavDataRepository.GetAirport(flightPlan.Destination)?.FaaId == config.AirportId)
            {
                arrivals.Add((track, flightPlan));
            }
        }

        // Sorts nearest first and keeps at most size entries; with size 0 only the title is drawn.
        foreach (var (track, flightPlan) in arrivals.OrderBy(a => a.Track.DistanceToDestinationAirport).Take(size))
        {
            // The aircraft id is left-aligned in eight columns before the type, e.g. "AAL12
            // B738".
            mLines.Add($"{track.AircraftId,-8} {flightPlan.AircraftType}");
        }

        mBrightness = CurrentPrefSet.BrightnessLst;
        Render(location);
    }
}
