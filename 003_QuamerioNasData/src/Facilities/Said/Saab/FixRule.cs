namespace Quamerio.Nas.Data.Facilities.Said.Saab;

/// <summary>
/// A rule for finding the departure or destination fix in the DCT field
/// </summary>
public class FixRule
{
	/// <summary>
	/// The rule identifier
	/// </summary>
	public required string Id { get; init; }

	/// <summary>
	/// The RFC-9485 search pattern
	/// </summary>
	public required string SearchPattern { get; init; }

	/// <summary>
	/// The fix ID to use
	/// </summary>
	public required string FixId { get; init; }
}
