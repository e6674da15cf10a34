namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A SID configuration for a TDLS facility
/// </summary>
public class TdlsSid
{
	/// <summary>
	/// The descriptive name of the SID
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// The SID's unique ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The list of available transitions for this SID
	/// </summary>
	public List<TdlsSidTransition> Transitions { get; set; } = [];
}
