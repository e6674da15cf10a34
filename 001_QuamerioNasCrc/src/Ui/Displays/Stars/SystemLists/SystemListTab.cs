/*
 * Builds the text lines of a flight plan list for the STARS display. It takes proposed plans that
 * depart an airport in the context's SsaAirports and have no associated track. Render filters the
 * repository's plans, sorts them by aircraft ID and caps them at the preference set's tab list
 * size. It then passes the lines to the base Render at the configured location.
 */
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.FlightPlans;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Represents the tabs list.
/// </summary>
public class SystemListTab : SystemList, IDisplayElement
{
    private readonly ITrackRepository mTrackRepository;
    private readonly IFlightPlanRepository mFlightPlanRepository;
    private readonly ILineNumberRepository mLineNumberRepository;
    
    public SystemListTab(StarsDisplayContext displayContext, ITrackRepository trackRepository, IFlightPlanRepository flightPlanRepository, ILineNumberRepository lineNumberRepository) 
        : base(displayContext)
    {
        mTrackRepository = trackRepository;
        mFlightPlanRepository = flightPlanRepository;
        mLineNumberRepository = lineNumberRepository;
        mTitle = "FLIGHT PLAN";
    }

    /// <inheritdoc />
    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.Tab))
            return;
        mLines.Clear();
        
        // When not signed in, mLines stays empty but the base Render is still called.
        if (mDisplayContext.IsSignedIn)
        {
            var fps = new List<FlightPlan>();
            foreach (var f in mFlightPlanRepository.GetAll())
            {
                if (f.Status != FlightPlanStatus.Proposed) continue;
                if (string.IsNullOrEmpty(f.Departure)) continue;
                if (!mDisplayContext.SsaAirports.Exists(a => a.FaaId == f.Departure || a.IcaoId == f.Departure))
                    continue;
                if (mTrackRepository.GetAssociated(f.AircraftId) != null)
                    continue;
                fps.Add(f);
            }

            // The count is taken before capping, so 12 matching plans with a size of 10 give
            // "MORE: 10/12" followed by 10 plan lines.
            if (fps.Count > CurrentPrefSet.TabListSize)
                mLines.Add($"MORE: {CurrentPrefSet.TabListSize}/{fps.Count}");

            foreach (var f in fps.OrderBy(f => f.AircraftId).Take(CurrentPrefSet.TabListSize))
            {
                // A "*" prefix counts toward the 8-character aircraft field, and a null beacon
                // code prints as 0000.
                var prefix = f.Altitude.StartsWith("VFR") ? "*" : "";
                mLines.Add($"{mLineNumberRepository.GetNumber(f.AircraftId),2} {prefix + f.AircraftId,-8} {f.AssignedBeaconCode ?? 0:0000}");
            }
        }
        
        mBrightness = CurrentPrefSet.BrightnessLst;
        this.Render(CurrentPrefSet.TabListLocation);
    }
}
