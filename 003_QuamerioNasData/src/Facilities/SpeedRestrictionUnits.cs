namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The units of the speed restriction
/// </summary>
public enum SpeedRestrictionUnits
{
	/// <summary>
	/// Speed should be measured in knots
	/// </summary>
	Knots,
	
	/// <summary>
	/// Speed should be measured in mach
	/// </summary>
	Mach
}
