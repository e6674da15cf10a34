using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents a communication transceiver specified by a center for PDCs
/// </summary>
public class Transceiver
{
	/// <summary>
	/// The unique identifier
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The transceiver name
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// The physical location of the transceiver
	/// </summary>
	public GeoPoint? Location { get; set; }

	/// <summary>
	/// The height above mean sea level (meters)
	/// </summary>
	public double HeightMslMeters { get; set; }

	/// <summary>
	/// The height above ground level (meters)
	/// </summary>
	public double HeightAglMeters { get; set; }

	/// <summary>
	/// Whether RCO is supported on this frequency
	/// </summary>
	public bool Rco { get; set; }
}
