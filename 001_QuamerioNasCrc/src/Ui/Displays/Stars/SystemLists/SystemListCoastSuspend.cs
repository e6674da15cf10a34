/*
 * Builds the COAST/SUSPEND list from tracks that are ours and in coast phase 2, then passes the
 * title and lines to the base renderer at the configured location. The lines are cleared and
 * rebuilt on every Render call, and nothing is drawn while the list type is hidden in the current
 * preference set.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.Input;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public class SystemListCoastSuspend : SystemList, IDisplayElement
{
    private readonly ITrackRepository mTrackRepository;
    private readonly ILineNumberRepository mLineNumberRepository;

    public SystemListCoastSuspend(StarsDisplayContext displayContext, ITrackRepository trackRepository,
        ILineNumberRepository lineNumberRepository)
        : base(displayContext)
    {
        mTrackRepository = trackRepository;
        mLineNumberRepository = lineNumberRepository;
        mTitle = "COAST/SUSPEND";
    }

    public void Render()
    {
        if (!CurrentPrefSet.VisibleLists.IsSet(SystemListTypes.CoastSuspend))
        {
            return;
        }

        mLines.Clear();
        // Ascending UpdatedAt puts the least recently updated tracks first, so they are the ones
        // kept when the list is cut to its size. The query is deferred and runs again each time it
        // is counted or enumerated below.
        var coastSuspendTracks = mTrackRepository.GetAll().Where(t => t is { IsOurTrack: true, IsCoastPhase2: true })
            .OrderBy(t => t.UpdatedAt);

        // If the number of coast/suspend tracks exceeds the configured max, show an indicator with the count
        if (coastSuspendTracks.Count() > CurrentPrefSet.CoastSuspendListSize)
        {
            // With a list size of 5 and 7 matching tracks, the first line reads "MORE: 5/7" and
            // only five tracks follow.
            mLines.Add($"MORE: {CurrentPrefSet.CoastSuspendListSize}/{coastSuspendTracks.Count()}");
        }

        // Add the tracks to the list
        foreach (var track in coastSuspendTracks.Take(CurrentPrefSet.CoastSuspendListSize))
        {
            // A reported altitude takes precedence; otherwise the adjusted altitude is clamped at
            // zero (-2 becomes "000"); with neither, the column is blank.
            var altitudeString = track.ReportedAltitude.HasValue
                ? $"{track.ReportedAltitude.Value:000}*" // reported alt gets an asterisk
                : track.AdjustedAltitude.HasValue ? $"{(track.AdjustedAltitude.Value < 0 ? 0 : track.AdjustedAltitude.Value):000}" : "";

            // The line number is right-aligned in two columns, the inhibit indicator plus aircraft
            // id is left-aligned in eight, and a missing beacon code prints as 0000.
            mLines.Add(
                $"{mLineNumberRepository.GetNumber(track.AircraftId),2} {GetInhibitedIndicator(track) + track.AircraftId,-8} C {track.BeaconCode ?? 0:0000} {altitudeString}");
        }

        mBrightness = CurrentPrefSet.BrightnessLst;
        Render(CurrentPrefSet.CoastSuspendListLocation);
    }
}
