namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The display condition of a STARS list
/// </summary>
public enum StarsListDisplayCondition
{
	/// <summary>
	/// Always display the list, even if there are no flight plans in the list
	/// </summary>
	AlwaysDisplay,

	/// <summary>
	/// Never display the list
	/// </summary>
	NeverDisplay,

	/// <summary>
	/// Display the list only if there are flight plans in the list
	/// </summary>
	DisplayIfEntries
}
