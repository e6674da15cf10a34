namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A strip bay
/// </summary>
public class StripBay
{
	/// <summary>
	/// The bay ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The name to display in the table header
	/// </summary>
	public string? Name { get; set; }

	/// <summary>
	/// The number of racks to show by default in this position
	/// </summary>
	public int NumberOfRacks { get; set; } = 3;

	/// <summary>
	/// When a strip is assigned to this bay, and it goes to the default rack for that bay, put it in this rack
	/// </summary>
	public int? DefaultRack { get; set; }
}
