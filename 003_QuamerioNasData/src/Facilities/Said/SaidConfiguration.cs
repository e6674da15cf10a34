using Quamerio.Nas.Data.Facilities.Said.Saab;

namespace Quamerio.Nas.Data.Facilities.Said;

/// <summary>
/// Represents the facility configuration for a SAID display
/// </summary>
public class SaidConfiguration
{
	/// <summary>
	/// The vendor
	/// </summary>
	public required SaidVendor Vendor { get; init; }

	/// <summary>
	/// Configuration related specifically to SAAB towers
	/// </summary>
	public SaabConfiguration? SaabConfiguration { get; init; }
}
