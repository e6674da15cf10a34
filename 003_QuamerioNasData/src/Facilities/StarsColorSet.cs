namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The color set to use on a specific position
/// </summary>
public enum StarsColorSet
{
	/// <summary>
	/// TCW
	/// </summary>
	Tcw,

	/// <summary>
	/// TDW
	/// </summary>
	Tdw,

	/// <summary>
	/// DOD
	/// </summary>
	Dod
}
