/*
 * Per-track conflict queries: the ConflictStatus flags and whether any conflict is unacknowledged,
 * plus acknowledging a track's conflicts.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

public interface IShortTermConflictManager
{
    ConflictStatus GetConflictStatus(Track track);
    bool HasUnacknowledgedConflict(Track track);
    void AcknowledgeConflicts(Track track);
}
