using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.CrrGroups;

/// <summary>
/// Looks up CRR group details by aircraft ID or by group label. Both methods return null when there
/// is no match.
/// </summary>
public interface ICrrGroupManager
{
    /// <summary>
    /// Gets the distance associated with the CRR group, if the aircraft ID is part of one.
    /// </summary>
    double? GetDistance(string aircraftId);

    /// <summary>
    /// Gets the color associated with the CRR group.
    /// </summary>
    CrrColor? GetColor(string groupLabel);
}
