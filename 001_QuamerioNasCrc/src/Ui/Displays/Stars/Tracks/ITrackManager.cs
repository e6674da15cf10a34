/*
 * Finds an associated track from a search string, holds a pair of tracks for the minimum
 * separation data, and updates a track's shared state asynchronously.
 */
using Quamerio.Nas.Common;
using StarsTpaType = Quamerio.Nas.Messaging.Entities.StarsTpaType;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

public interface ITrackManager
{
    MinimumSeparationData MinimumSeparationData { get; }

    Track LookupAssociatedTrack(
        string search);

    void SetMinimumSeparationTracks(
        Track trackA,
        Track trackB);

    void ClearMinimumSeparationTracks();

    /// <summary>
    /// Each setting is a nullable parameter defaulting to null, so a caller names only the values
    /// it passes, for example isHighlighted: true alone.
    /// </summary>
    Task UpdateTrackSharedState(
        Track track,
        bool? forceFdb = null,
        bool? isHighlighted = null,
        LeaderDirection? assignedLeaderDirection = null,
        DateTime? isQueriedUntil = null,
        bool? wasPreviouslyOwned = null,
        StarsTpaType? tpaType = null,
        double? tpaSize = null);
}
