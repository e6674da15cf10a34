namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A beacon code bank used by STARS
/// </summary>
public class StarsBeaconCodeBank
{
	/// <summary>
	/// The identifier
	/// </summary>
	public string? Id { get; set; }

	/// <summary>
	/// The type of beacon code allowed
	/// <para>Null/Any, IFR/Primary, VFR</para>
	/// </summary>
	public BeaconCodeBankType Type { get; set; }

	/// <summary>
	/// The subset, if available
	/// <para>0-7, but only if Type is IFR</para>
	/// </summary>
	public int? Subset { get; set; }

	/// <summary>
	/// The starting beacon code number
	/// </summary>
	public int Start { get; set; }

	/// <summary>
	/// The ending beacon code number
	/// </summary>
	public int End { get; set; }
}
