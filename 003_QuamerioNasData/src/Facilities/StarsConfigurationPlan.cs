namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A configuration plan, messed with using the COP command in NAS Pro
/// </summary>
public class StarsConfigurationPlan
{
	/// <summary>
	/// The uniquely identifying key
	/// </summary>
	public string Key { get; set; }

	/// <summary>
	/// The identifier
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The configuration plan name
	/// </summary>
	public string? Name { get; set; }
}
