namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of codes to use
/// </summary>
public enum BeaconCodeBankType
{
	/// <summary>
	/// Any type of code
	/// </summary>
	Any,

	/// <summary>
	/// IFR/Primary
	/// </summary>
	Ifr,

	/// <summary>
	/// VFR
	/// </summary>
	Vfr
}
