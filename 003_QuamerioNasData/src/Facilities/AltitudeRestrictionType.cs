namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of flight level statement
/// </summary>
public enum AltitudeRestrictionType
{
	/// <summary>
	/// Expect to be at this level, plus or minus 100 feet
	/// </summary>
	At,

	/// <summary>
	/// Expect to be at or above this level, but regulation criteria can relax this
	/// </summary>
	AtOrAbove,

	/// <summary>
	/// Expect to be at or below this level, but regulation criteria can relax this
	/// </summary>
	AtOrBelow,

	/// <summary>
	/// Expect to be at or below this level but climbing to a new level
	/// </summary>
	ClimbingTo,

	/// <summary>
	/// Expect to be at or above this level, but regulation criteria can relax this,
	/// but with the note that a climb is expected to a new level
	/// </summary>
	AtOrAboveClimbingTo,

	/// <summary>
	/// Expect a climb that follows the established flightpath fix over which the climb to assigned level became effective
	/// </summary>
	ClimbingVia,

	/// <summary>
	/// Expect an altitude at or below the current level, but with a note that an expected descent to a new lower level off
	/// </summary>
	DescendingTo,

	/// <summary>
	/// Expect to be at or below this level, but regulation criteria can relax this,
	/// but with the note that a descent is expected to a new level too
	/// </summary>
	AtOrBelowDescendingTo,

	/// <summary>
	/// Expect a descent that follows the established flightpath fix over which the descent
	/// to assigned level became effective
	/// </summary>
	DescendingVia,

	/// <summary>
	/// We can expect an altitude between the lower and upper limits
	/// </summary>
	Between,

	/// <summary>
	/// The altitude should be one of the allowable values specified by the restriction
	/// </summary>
	AnyOf,

	/// <summary>
	/// The aircraft should fly at odd flight levels (3000, 5000, 7000, etc.)
	/// </summary>
	Eastbound,

	/// <summary>
	/// The aircraft should fly at even flight levels (10, 4000, 6000, etc.)
	/// </summary>
	Westbound
}
