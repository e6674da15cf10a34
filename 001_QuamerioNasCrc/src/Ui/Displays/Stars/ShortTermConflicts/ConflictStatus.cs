/*
 * Combinable flags: InConflict plus Acknowledged is 1|2 = 3; None is 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

[Flags]
public enum ConflictStatus
{
    None = 0,
    InConflict = 1 << 0,
    Acknowledged = 1 << 1,
    InvolvesOwnedTrack = 1 << 2,
}
