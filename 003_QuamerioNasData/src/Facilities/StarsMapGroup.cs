namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A map group determines which maps are active by default at a specific TCP/Sector
/// </summary>
public class StarsMapGroup
{
	/// <summary>
	/// The ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// A list of the map IDs
	/// </summary>
	public List<int?> MapIds { get; set; } = [];

	/// <summary>
	/// A list of TCPs/Sectors that this map applies to
	/// </summary>
	public List<string> Tcps { get; set; } = [];
}
