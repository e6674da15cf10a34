namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of heading restriction
/// </summary>
public enum HeadingRestrictionType
{
	/// <summary>
	/// Heading should be the charted value
	/// </summary>
	Heading,
	
	/// <summary>
	/// Heading between the listed values
	/// </summary>
	Between
}
