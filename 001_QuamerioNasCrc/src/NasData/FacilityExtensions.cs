/*
 * Extension methods on Facility that decide whether a facility can drive a given display type,
 * rank facility types for sorting, and list nested facilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.NasData;

public static class FacilityExtensions
{
    /// <summary>
    /// Eram and Stars need at least one position valid for that type, the others need the matching
    /// configuration to be present, and SaabSaid needs both its levels to be non-null.
    /// </summary>
    public static bool IsValidForDisplayType(this Facility facility, DisplayType displayType)
    {
        // Browser is never valid, and any unlisted display type throws.
        return displayType switch
        {
            DisplayType.Eram => facility.Positions.Exists(p => p.IsValidForDisplayType(DisplayType.Eram)),
            DisplayType.Stars => facility.Positions.Exists(p => p.IsValidForDisplayType(DisplayType.Stars)),
            DisplayType.Asdex => facility.AsdexConfiguration is not null,
            DisplayType.SaabSaid => facility.SaidConfiguration?.SaabConfiguration is not null,
            DisplayType.TowerCab => facility.TowerCabConfiguration is not null,
            DisplayType.Browser => false,
            _ => throw new ArgumentOutOfRangeException(nameof(displayType))
        };
    }

    public static int SortOrder(this Facility facility)
    {
        // Unlisted types get 999, so they sort after all five listed ones.
        return facility.Type switch
        {
            FacilityType.Artcc => 1,
            FacilityType.Tracon => 2,
            FacilityType.Atct => 3,
            FacilityType.AtctTracon => 4,
            FacilityType.AtctRapcon => 5,
            _ => 999
        };
    }

    /// <summary>
    /// Only children and grandchildren are returned, children first; deeper levels are not walked.
    /// </summary>
    public static IEnumerable<Facility> GetDescendentFacilities(this Facility facility)
        => facility.ChildFacilities.Concat(facility.ChildFacilities.SelectMany(c => c.ChildFacilities));
}
