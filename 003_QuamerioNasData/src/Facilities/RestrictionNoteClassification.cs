namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Tells us what to display first in the RnC
/// </summary>
public enum RestrictionNoteClassification
{
	/// <summary>
	/// General operating restriction
	/// </summary>
	General,

	/// <summary>
	/// List of aircraft to exclude (a route could be in here as well)
	/// </summary>
	Excludes,

	/// <summary>
	/// Control restrictions
	/// </summary>
	Control,

	/// <summary>
	/// Flow restrictions
	/// </summary>
	Flow,

	/// <summary>
	/// Airport impact condition in use
	/// </summary>
	Ait
}
