/*
 * Coordination fix entry linking an adapted fix to a fix reference.
 */
namespace Quamerio.Nas.Data.Facilities;

public class RouteBasedCoordinationFix
{
    public string? Id { get; set; }

    public string? AdaptedCoordinationFix { get; set; }

    public string? CoordinationFixRef { get; set; }
}
