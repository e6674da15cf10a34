/*
 * Rebuilds the VFR list on each render from the flight plan repository. It keeps proposed plans
 * with a VFR altitude that depart one of the display's SSA airports and have no associated track
 * yet, sorted by aircraft id. When the display is not signed in, the list is still drawn, with its
 * title and no lines. Each line joins the number from the line number repository, the aircraft id
 * and the assigned beacon code.
 */
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Proposed VFR flight plans from the area's airports that no track is associated with yet.
/// </summary>
public class SystemListVfr : SystemList, IDisplayElement
{
    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly ILineNumberRepository mLineNumberRepository;

    public SystemListVfr(StarsDisplayContext displayContext, ITrackRepository trackRepository,
        IFlightPlanRepository flightPlanRepository, ILineNumberRepository lineNumberRepository) : base(displayContext)
    {
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mLineNumberRepository = lineNumberRepository;
        mTitle = "VFR LIST";
    }

    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.Vfr))
        {
            return;
        }

        mLines.Clear();

        if (mDisplayContext.IsSignedIn)
        {
            var fps = mFlightPlanRepository.GetAll()
                .Where(f => f.Status == FlightPlanStatus.Proposed && f.Altitude.StartsWith("VFR")
                            && mDisplayContext.SsaAirports.Exists(a => a.FaaId == f.Departure || a.IcaoId == f.Departure)
                            && mTrackRepository.GetAssociated(f.AircraftId) == null)
                .OrderBy(f => f.AircraftId)
                .ToList();

            // An overflow header comes first. For example, 12 matches with a list size of 10 give
            // "MORE: 10/12" followed by ten lines.
            if (fps.Count > CurrentPrefSet.VfrListSize)
            {
                mLines.Add($"MORE: {CurrentPrefSet.VfrListSize}/{fps.Count}");
            }

            foreach (var f in fps.Take(CurrentPrefSet.VfrListSize))
            {
                // The line number is right-aligned in two columns and the id left-aligned in
                // eight. A plan with no assigned beacon code prints 0000.
                mLines.Add($"{mLineNumberRepository.GetNumber(f.AircraftId),2} {f.AircraftId,-8} {f.AssignedBeaconCode ?? 0:0000}");
            }
        }

        mBrightness = CurrentPrefSet.BrightnessLst;
        Render(CurrentPrefSet.VfrListLocation);
    }
}
