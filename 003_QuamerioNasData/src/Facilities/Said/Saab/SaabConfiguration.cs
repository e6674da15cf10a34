using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities.Said.Saab;

/// <summary>
/// Facility configuration specific to SAAB towers
/// </summary>
public class SaabConfiguration
{
	/// <summary>
	/// The ID of the background map to use
	/// </summary>
	public required string VideoMapId { get; init; }

	/// <summary>
	/// The default zoom range in nautical miles
	/// </summary>
	public required int DefaultZoomRange { get; init; } = 100;

	/// <summary>
	/// The default display orientation in degrees
	/// </summary>
	public required int DefaultRotation { get; init; }

	/// <summary>
	/// The location of the tower
	/// </summary>
	public required GeoPoint? TowerLocation { get; init; }

	/// <summary>
	/// A prioritized list of the rules for populating the departure or destination field
	/// </summary>
	public required List<FixRule> FixRules { get; init; } = [];

	/// <summary>
	/// If this is true, then the destinationId is used as the FIX field in a flight plan
	/// </summary>
	public required bool UseDestinationIdAsFix { get; init; } = true;
}
