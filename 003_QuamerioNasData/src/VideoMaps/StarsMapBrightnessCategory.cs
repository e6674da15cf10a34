namespace Quamerio.Nas.Data.VideoMaps;

/// <summary>
/// The category of this map
/// </summary>
public enum StarsMapBrightnessCategory
{
	/// <summary>
	/// Normally enabled video maps (square level 1, amber level 1, box level 2)
	/// </summary>
	A,

	/// <summary>
	/// Normally disabled video maps (circle level 1, amber level 2, not shown level 2)
	/// </summary>
	B
}
