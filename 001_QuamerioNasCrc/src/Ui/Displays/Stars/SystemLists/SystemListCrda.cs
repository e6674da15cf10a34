/*
 * Lists each entry of the facility's STARS Rpcs whose airport is one of the current area's SSA
 * airports, with its runway pair and a mode prefix, plus our TCP when the mode is not Disabled.
 * The lines are rebuilt on every call, and nothing is drawn if the list is hidden or no entry
 * qualifies.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public class SystemListCrda : SystemList, IDisplayElement
{
    private readonly ICrdaManager mCrdaManager;

    public SystemListCrda(StarsDisplayContext displayContext, ICrdaManager crdaManager) : base(displayContext)
    {
        mCrdaManager = crdaManager;
        mTitle = "CRDA STATUS";
    }

    /// <summary>
    /// Render the CRDA list
    /// </summary>
    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.Crda)) {
            return;
        }

        mLines.Clear();
        // The line number advances only for listed entries, so numbering stays consecutive after
        // skipped airports.
        var lineNumber = 1;

        var starsConfiguration = mDisplayContext.RadarFacility.StarsConfiguration!;
        foreach (var rpc in starsConfiguration.Rpcs) {
            var mode = mCrdaManager.GetRpcMode(rpc);
            
            if (!mDisplayContext.Area.SsaAirports.Contains(rpc.AirportId)) {
                continue;
            }

            // The prefix is the first letter of the mode's enum name, or a space when Disabled;
            // the runway pair is left-aligned in seven columns.
            mLines.Add(
                $"{(mode == CrdaMode.Disabled ? " " : mode.ToString().Substring(0, 1))}{lineNumber} {rpc.AirportId} {rpc.MasterRunway.RunwayId + "/" + rpc.SlaveRunway.RunwayId,-7} {(mode == CrdaMode.Disabled ? "" : mDisplayContext.OurTcp!.ToString())}");

            lineNumber++;
        }

        mBrightness = CurrentPrefSet.BrightnessLst;

        // if the list is empty don't render it
        if (mLines.Count == 0) {
            return;
        }

        Render(CurrentPrefSet.CrdaListLocation);
    }
}
