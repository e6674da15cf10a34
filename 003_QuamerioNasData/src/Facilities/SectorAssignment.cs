using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Both members are required, so every assignment names an owning sector and supplies an ID list.
/// </summary>
public class SectorAssignment
{
    /// <summary>
    /// The id of the sector that is assigned airspace, flights, or positions
    /// </summary>
    public required string OwningSectorId { get; set; }

    /// <summary>
    /// The ids of the airspace, flights, or positions that should be assigned to the sector
    /// </summary>
    public required List<string> AssignedIds { get; set; }
}
