namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The priority order to use code banks
/// </summary>
public enum BeaconCodeBankPriority
{
	/// <summary>
	/// Use a code bank before every other option
	/// </summary>
	Primary,

	/// <summary>
	/// Only use a code bank if there aren't any in the primary category available
	/// </summary>
	Secondary,

	/// <summary>
	/// Only use a code bank if there aren't any in the primary or secondary categories available
	/// </summary>
	Tertiary
}
