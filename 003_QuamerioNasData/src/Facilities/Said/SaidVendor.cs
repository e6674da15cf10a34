namespace Quamerio.Nas.Data.Facilities.Said;

/// <summary>
/// SAID vendors that we support
/// </summary>
public enum SaidVendor
{
	/// <summary>
	/// UAvionix SAID displays
	/// </summary>
	UAvionix,
	
	/// <summary>
	/// SAAB SAID displays
	/// </summary>
	Saab,

	/// <summary>
	/// Indra SAID displays
	/// </summary>
	Indra
}
