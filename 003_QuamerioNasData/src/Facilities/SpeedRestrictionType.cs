namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of restriction
/// </summary>
public enum SpeedRestrictionType
{
	/// <summary>
	/// Speed should be exactly this
	/// </summary>
	At,

	/// <summary>
	/// Speed should be this or greater
	/// </summary>
	OrGreater,

	/// <summary>
	/// Speed should be this or less
	/// </summary>
	OrLess
}
