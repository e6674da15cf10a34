namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A globally unique identifier for a strip bay within a facility
/// </summary>
public class StripBaySpec
{
	/// <summary>
	/// The facility that this bay belongs to
	/// </summary>
	public string FacilityId { get; set; }

	/// <summary>
	/// The bay ID
	/// </summary>
	public string BayId { get; set; }
}
