namespace Quamerio.Nas.Data.AircraftSpecs;

/// <summary>
/// An aircraft wake turbulence category
/// </summary>
public class AircraftCwt
{
	/// <summary>
	/// The aircraft type
	/// <para>The full type, such as C172/L instead of just C172</para>
	/// </summary>
	public string? TypeCode { get; set; }

	/// <summary>
	/// The aircraft weight category
	/// <para>Based on MTOW</para>
	/// </summary>
	public string? WeightCode { get; set; }

	/// <summary>
	/// The CWT for this aircraft
	/// </summary>
	public string? CwtCode { get; set; }
}
