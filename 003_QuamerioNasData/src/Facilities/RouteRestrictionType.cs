namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of route
/// </summary>
public enum RouteRestrictionType
{
	/// <summary>
	/// Required routing over the specified waypoint
	/// </summary>
	RequiredRouting
}
