namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The condition of the speed
/// </summary>
public enum SpeedConstraintType
{
	/// <summary>
	/// Maintain at the specified speed
	/// </summary>
	Maintain,

	/// <summary>
	/// Do not exceed the specified speed
	/// </summary>
	DoNotExceed,

	/// <summary>
	/// Maintain at the specified speed or more
	/// </summary>
	OrGreater
}
