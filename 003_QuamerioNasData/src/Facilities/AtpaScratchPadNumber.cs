namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Which scratchpad must have the specific value
/// </summary>
public enum AtpaScratchPadNumber
{
	/// <summary>
	/// The first scratchpad must have the specific value for the rule to apply
	/// </summary>
	One,

	/// <summary>
	/// The second scratchpad must have the specific value for the rule to apply
	/// </summary>
	Two
}
