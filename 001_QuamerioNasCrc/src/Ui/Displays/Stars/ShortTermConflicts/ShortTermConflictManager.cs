using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

/// <summary>
/// A track's conflict status from the conflicts it takes part in.
/// </summary>
public class ShortTermConflictManager(IShortTermConflictRepository repository) : IShortTermConflictManager
{
    public ConflictStatus GetConflictStatus(Track track)
    {
        var conflicts = ConflictsOf(track);
        if (conflicts.Count == 0)
        {
            return ConflictStatus.None;
        }

        var status = ConflictStatus.InConflict;
        if (conflicts.All(c => c.IsAcknowledged))
        {
            status |= ConflictStatus.Acknowledged;
        }

        if (conflicts.Any(c => c.TrackA?.IsOurTrack == true || c.TrackB?.IsOurTrack == true))
        {
            status |= ConflictStatus.InvolvesOwnedTrack;
        }

        return status;
    }

    public bool HasUnacknowledgedConflict(Track track) => ConflictsOf(track).Any(c => !c.IsAcknowledged);

    public void AcknowledgeConflicts(Track track)
    {
        foreach (var conflict in ConflictsOf(track))
        {
            conflict.IsAcknowledged = true;
        }
    }

    private List<ShortTermConflict> ConflictsOf(Track track) =>
        repository.GetAll().Where(c => c.TrackIdA == track.Id || c.TrackIdB == track.Id).ToList();
}
