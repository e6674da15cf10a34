namespace Quamerio.Nas.Data.Facilities;

public static class ArtccPositionExtensions
{
    /// <summary>
    /// The facility holding the position and the position itself; both null when no facility of
    /// the ARTCC has it.
    /// </summary>
    public static (string? FacilityId, Position? Position)? FindPosition(this Artcc artcc, string positionId)
    {
        foreach (var facility in Walk(artcc.Facility))
        {
            var position = facility.Positions.Find(p => p.Id == positionId);
            if (position != null)
            {
                return (facility.Id, position);
            }
        }

        return (null, null);
    }

    /// <summary>
    /// The radar facility that serves a facility: the facility itself when it is an ARTCC or a
    /// TRACON, else the nearest parent that is one.
    /// </summary>
    public static Facility? DetermineRadarFacility(this Artcc artcc, Facility facility)
    {
        if (facility.Type is FacilityType.Artcc or FacilityType.Tracon)
        {
            return facility;
        }

        var parent = Walk(artcc.Facility).FirstOrDefault(f => f.ChildFacilities.Contains(facility));
        return parent == null ? null : artcc.DetermineRadarFacility(parent);
    }

    private static IEnumerable<Facility> Walk(Facility facility)
    {
        yield return facility;
        foreach (var child in facility.ChildFacilities.SelectMany(Walk))
        {
            yield return child;
        }
    }
}
