namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A TDLS clearance value (climbout, climbvia, initial alt, dep freq, expect, contact info, local info)
/// </summary>
public class TdlsClearanceValue
{
	/// <summary>
	/// The ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The suggested value for this field
	/// </summary>
	public string Value { get; set; }
}
