namespace Quamerio.Nas.Data.Training;

/// <summary>
/// The type of precipitation falling
/// </summary>
public enum PrecipitationType
{
	/// <summary>
	/// None is zero, so an unset value means no precipitation.
	/// </summary>
	None,
	Rain,
	Snow
}
