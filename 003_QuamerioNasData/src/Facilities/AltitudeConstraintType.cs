namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The condition of the constraint
/// </summary>
public enum AltitudeConstraintType
{
	/// <summary>
	/// Fly at exact altitude
	/// </summary>
	At,

	/// <summary>
	/// Fly at or below the floor
	/// </summary>
	AtOrBelow,

	/// <summary>
	/// Fly at or above the floor
	/// </summary>
	AtOrAbove
}
