using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.ShortTermConflicts;

/// <summary>
/// Looks up short-term conflicts by aircraft ID.
/// </summary>
public interface IShortTermConflictRepository
{
    /// <summary>
    /// Determines whether the aircraft is in any conflict list.
    /// </summary>
    bool IsInConflict(string aircraftId);

    /// <summary>
    /// Returns the aircraft IDs that are in conflict or warning lists the this specified aircraft.
    /// </summary>
    IReadOnlyCollection<string> GetConflictPeers(string aircraftId);
}
