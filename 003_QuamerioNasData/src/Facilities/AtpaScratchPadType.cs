namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of scratchpad value
/// </summary>
public enum AtpaScratchPadType
{
	/// <summary>
	/// EXCLUDE - an ATPA algorithm is not provided for the target
	/// </summary>
	Exclude,

	/// <summary>
	/// INELIGIBLE - an ATPA algorithm is not provided for the target
	/// </summary>
	Ineligible
}
