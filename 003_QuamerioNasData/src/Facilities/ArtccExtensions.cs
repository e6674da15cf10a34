using System.Collections.Generic;
using System.Linq;

namespace Quamerio.Nas.Data.Facilities;

public static class ArtccExtensions
{
    /// <summary>
    /// The ARTCC's own facility first, then every facility below it, depth first.
    /// </summary>
    public static List<Facility> GetAllFacilities(this Artcc artcc)
    {
        var facilities = new List<Facility>();
        AddWithChildren(artcc.Facility, facilities);
        return facilities;
    }

    public static Facility? FindFacility(this Artcc artcc, string facilityId) =>
        artcc.GetAllFacilities().FirstOrDefault(f => f.Id == facilityId);

    /// <summary>
    /// The facility itself when it has a STARS configuration, else its parent when that has one, else null.
    /// </summary>
    public static Facility? GetStarsFacility(this Artcc artcc, Facility facility)
    {
        if (facility.StarsConfiguration != null)
        {
            return facility;
        }

        var parent = artcc.GetAllFacilities().FirstOrDefault(f => f.ChildFacilities.Contains(facility));
        return parent?.StarsConfiguration != null ? parent : null;
    }

    private static void AddWithChildren(Facility facility, List<Facility> facilities)
    {
        facilities.Add(facility);
        foreach (var child in facility.ChildFacilities)
        {
            AddWithChildren(child, facilities);
        }
    }
}
