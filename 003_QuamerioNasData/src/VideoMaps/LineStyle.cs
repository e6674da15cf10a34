namespace Quamerio.Nas.Data.VideoMaps;

/// <summary>
/// The line styles in STARS
/// </summary>
public enum LineStyle
{
	/// <summary>
	/// Solid is zero, so an unset style reads as Solid.
	/// </summary>
	Solid,
	ShortDashed,
	LongDashed,
	LongDashShortDash
}
