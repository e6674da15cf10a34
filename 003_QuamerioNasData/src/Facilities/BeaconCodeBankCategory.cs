namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Describes the general category of the beacon code bank.
/// </summary>
public enum BeaconCodeBankCategory
{
	/// <summary>
	/// An internal code bank from this facility, which will be displayed for departures
	/// </summary>
	Internal,
	
	/// <summary>
	/// An external code bank from another facility, which is not displayed for other departures
	/// </summary>
	External,

	/// <summary>
	/// A code bank of military codes (assigned to aircraft among a variety of flight plan criteria, like "MIL")
	/// </summary>
	Military,

	/// <summary>
	/// A code bank allocated for a specific purpose (military drill, FAA special purpose, RVSM controls, NORAD, etc.)
	/// </summary>
	SpecialUse
}
