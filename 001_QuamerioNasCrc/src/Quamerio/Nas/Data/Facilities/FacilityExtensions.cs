/*
 * Extension methods on Facility that decide whether a facility supports a display type, rank
 * facilities by type, and list nested facilities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Data.Facilities;

public static class FacilityExtensions
{
    public static bool IsValidForDisplayType(this Facility facility, DisplayType displayType)
    {
        // ERAM and STARS need at least one position passing the position-level check. ASDE-X and
        // tower cab depend only on facility configuration, and an undefined value throws.
        return displayType switch
        {
            DisplayType.Eram => facility.Positions.Exists(p => p.IsValidForDisplayType(DisplayType.Eram)),
            DisplayType.Stars => facility.Positions.Exists(p => p.IsValidForDisplayType(DisplayType.Stars)),
            DisplayType.Asdex => facility.AsdexConfiguration != null,
            DisplayType.TowerCab => facility.TowerCabConfiguration != null,
            DisplayType.Adsb => false,
            _ => throw new ArgumentOutOfRangeException(nameof(displayType))
        };
    }

    public static int SortOrder(this Facility facility)
    {
        // Unlisted types get 999, so they sort after all listed ones.
        return facility.Type switch
        {
            FacilityType.ZoneControllingCenter => 1,
            FacilityType.Artcc => 2,
            FacilityType.Tracon => 3,
            FacilityType.AirportControllingTower => 4,
            FacilityType.AirportAdvisoryTower => 5,
            _ => 999
        };
    }

    public static IEnumerable<Facility> GetDescendentFacilities(this Facility facility)
    {
        // Yields direct children, then grandchildren, reaching only two levels down.
        return facility.ChildFacilities.Concat(facility.ChildFacilities.SelectMany(c => c.ChildFacilities));
    }
}
