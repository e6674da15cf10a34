namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A transition for a SID
/// </summary>
public class TdlsSidTransition
{
	/// <summary>
	/// The name of the transition (for identification in NAS Pro, but not sent on the route)
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// The identifier of the transition (for identification in NAS Pro, but not sent on the route)
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The first fix/waypoint of the transition (in departure order). Appended to the route.
	/// </summary>
	public string? FirstRoutePoint { get; set; }

	/// <summary>
	/// The default value for expect
	/// </summary>
	public string? DefaultExpect { get; set; }

	/// <summary>
	/// The default value for climbout
	/// </summary>
	public string? DefaultClimbout { get; set; }

	/// <summary>
	/// The default value for climbvia
	/// </summary>
	public string? DefaultClimbvia { get; set; }

	/// <summary>
	/// The default value for initial alt
	/// </summary>
	public string? DefaultInitialAlt { get; set; }

	/// <summary>
	/// The default value for dep freq
	/// </summary>
	public string? DefaultDepFreq { get; set; }

	/// <summary>
	/// The default value for contact info
	/// </summary>
	public string? DefaultContactInfo { get; set; }

	/// <summary>
	/// The default value for local info
	/// </summary>
	public string? DefaultLocalInfo { get; set; }
}
