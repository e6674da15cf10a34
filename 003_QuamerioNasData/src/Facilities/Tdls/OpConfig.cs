namespace Quamerio.Nas.Data.Facilities.Tdls;

/// <summary>
/// A TDLS operational configuration
/// </summary>
public class OpConfig
{
	/// <summary>
	/// The uniqueId
	/// </summary>
	public required string Id { get; set; }

	/// <summary>
	/// The display name
	/// </summary>
	public required string Name { get; set; }

	/// <summary>
	/// The list of SIDs
	/// </summary>
	required public List<TdlsSid> Sids { get; set; }

	/// <summary>
	/// Obvious purpose
	/// </summary>
	public string? DefaultSidId { get; set; }

	/// <summary>
	/// Obvious purpose
	/// </summary>
	public string? DefaultTransitionId { get; set; }
}
