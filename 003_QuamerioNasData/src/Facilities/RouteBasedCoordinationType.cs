namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of target that <see cref="RouteBasedCoordination"/> is initiated on
/// </summary>
public enum RouteBasedCoordinationType
{
	/// <summary>
	/// Route-based coordination triggers based on the declared departure point
	/// </summary>
	Dp,

	/// <summary>
	/// Route-based coordination triggers based on the declared arrival point
	/// </summary>
	Star
}
