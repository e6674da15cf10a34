/*
 * Route-based coordination entry: a type, a route ID and its list of coordination fixes, empty by
 * default.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class RouteBasedCoordination
{
    public string? Id { get; set; }

    public RouteBasedCoordinationType Type { get; set; }

    public string? RouteId { get; set; }

    public List<RouteBasedCoordinationFix> CoordinationFixes { get; set; } = [];
}
