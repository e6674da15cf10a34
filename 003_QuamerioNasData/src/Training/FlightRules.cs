namespace Quamerio.Nas.Data.Training;

/// <summary>
/// Flight rules
/// </summary>
public enum FlightRules
{
	/// <summary>
	/// IFR is declared first, so default and unset values read as IFR.
	/// </summary>
	IFR,
	VFR,
	DVFR,
	SVFR
}
