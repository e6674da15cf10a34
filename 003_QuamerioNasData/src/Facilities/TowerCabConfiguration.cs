using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents configuration for TowerCab for a specific facility
/// </summary>
public class TowerCabConfiguration
{
	/// <summary>
	/// The ID of the video map to use for the centerline
	/// </summary>
	public string? VideoMapId { get; set; }

	/// <summary>
	/// The default zoom range in nautical miles
	/// </summary>
	public int DefaultZoomRange { get; set; } = 150;

	/// <summary>
	/// The default display orientation in degrees
	/// </summary>
	public int DefaultRotation { get; set; }

	/// <summary>
	/// The maximum aircraft visibility ceiling in feet
	/// <para>
	/// Targets above this level will not be displayed
	/// </para>
	/// </summary>
	public int AircraftVisibilityCeiling { get; set; } = 6000;

	/// <summary>
	/// The location of the tower
	/// </summary>
	public GeoPoint? TowerLocation { get; set; }
}
