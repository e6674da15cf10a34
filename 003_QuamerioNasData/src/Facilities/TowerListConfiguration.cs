namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents a list of departures in the tower
/// </summary>
public class TowerListConfiguration
{
	/// <summary>
	/// The identifier
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The range in NM before departures enter the system
	/// </summary>
	public int Range { get; set; } = 30;

	/// <summary>
	/// The airport this list is for
	/// </summary>
	public string AirportId { get; set; }
}
