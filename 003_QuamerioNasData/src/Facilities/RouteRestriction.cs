/*
 * Route restriction pairing a restriction type, held as a field, with a route string.
 */
namespace Quamerio.Nas.Data.Facilities;

public class RouteRestriction
{
    public RouteRestrictionType Type;

    public string? Route { get; set; }
}
