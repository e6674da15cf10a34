/*
 * Lists short-term conflicts in which both tracks exist, neither is CA-inhibited, and at least one
 * is ours or owned by a position in our radar facility. Each line pairs the two tracks and labels
 * the conflict CA when the second track is associated, or MCI when it is not. The lines are
 * rebuilt on every call before the base renderer draws them.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public class SystemListLaCaMci : SystemList, IDisplayElement
{
    private readonly IShortTermConflictRepository mConflictRepository;

    public SystemListLaCaMci(StarsDisplayContext displayContext, IShortTermConflictRepository conflictRepository) :
        base(displayContext)
    {
        mConflictRepository = conflictRepository;
        mTitle = "LA/CA/MCI";
    }

    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.LaCaMci)) {
            return;
        }

        mLines.Clear();
        var shortTermConflicts = mConflictRepository.GetAll().Where(p =>
        {
            if (p.TrackA is not null && p.TrackB is not null && !p.TrackA.IsCaInhibited && !p.TrackB.IsCaInhibited &&
                (p.TrackA.IsOurTrack || p.TrackB.IsOurTrack || (p.TrackA.Owner?.FacilityId == mDisplayContext.RadarFacility.Id || p.TrackB.Owner?.FacilityId == mDisplayContext.RadarFacility.Id)))
            {
                return true;
            }

            return false;
        });
        foreach (var conflict in shortTermConflicts) {
            Track first;
            Track second;

            // An associated track goes first when there is one. If TrackA is unassociated the pair
            // is swapped, so when neither is associated TrackB leads.
            if (!conflict.TrackA.IsAssociated) {
                first = conflict.TrackB;
                second = conflict.TrackA;
            }
            else {
                first = conflict.TrackA;
                second = conflict.TrackB;
            }

            // An unassociated second track shows its beacon code, or 0000 when it has none. For
            // example, "AAL1*1234" padded to 15 columns, then "MCI".
            var track = $"{first.AircraftId}*{(second.IsAssociated ? second.AircraftId : $"{second.BeaconCode ?? 0:0000}")}";
            mLines.Add($"{track,-15}   {(second.IsAssociated ? "CA" : "MCI")}");
        }

        mBrightness = CurrentPrefSet.BrightnessLst;
        Render(CurrentPrefSet.LaCaMciListLocation);
    }
}
