namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The STARS Handoff ID
/// </summary>
public class StarsHandoffId
{
	/// <summary>
	/// The unique identifier
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The facility name (like "N90")
	/// </summary>
	public string FacilityId { get; set; }

	/// <summary>
	/// The handoff number, which will match what is displayed
	/// </summary>
	public int HandoffNumber { get; set; }
}
