namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A transition fix
/// </summary>
public class TransitionFix
{
	/// <summary>
	/// The ID
	/// </summary>
	public string? Id { get; set; }

	/// <summary>
	/// The explicit fix value
	/// </summary>
	public string? Fix { get; set; }

	/// <summary>
	/// The type
	/// </summary>
	public TransitionFixType Type { get; set; }

	/// <summary>
	/// An additional match string for implicit fixes
	/// </summary>
	public string? ImplicitSegment { get; set; }
}
