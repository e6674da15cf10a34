namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of facility
/// </summary>
public enum FacilityType
{
	/// <summary>
	/// A center facility
	/// </summary>
	Artcc,

	/// <summary>
	/// A terminal approach control tower
	/// </summary>
	Tracon,

	/// <summary>
	/// A terminal approach control facility providing both terminal and tower services for two airports (or more)
	/// </summary>
	AtctRapcon,

	/// <summary>
	/// A terminal approach tower control facility providing both terminal and tower services at one airport
	/// </summary>
	AtctTracon,

	/// <summary>
	/// A control tower
	/// </summary>
	Atct,

	NonAtct,

	Tower
}
