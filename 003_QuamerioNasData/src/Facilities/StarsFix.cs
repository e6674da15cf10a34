using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A fix for use in the STARS facility
/// </summary>
public class StarsFix
{
	/// <summary>
	/// Uniquely identifying string
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// A short name for the fix
	/// </summary>
	public string ShortName { get; set; }

	/// <summary>
	/// A long name for the fix
	/// </summary>
	public string LongName { get; set; }

	/// <summary>
	/// A description of the fix
	/// </summary>
	public string Description { get; set; }

	/// <summary>
	/// The geographic point
	/// </summary>
	public GeoPoint? Location { get; set; }

	/// <summary>
	/// The abbreviation of the fix.
	/// <para>If the value is blank or empty, the fix should not be readable.</para>
	/// </summary>
	public string? Abbreviation { get; set; }

	/// <summary>
	/// The first readout line for the fix, if it has a different position.
	/// <para>This is required so that metering lists can declare the fix as their location</para>
	/// </summary>
	public string? Line1Readout { get; set; }

	/// <summary>
	/// The second readout line for the fix, if it has a different position.
	/// <para>This is required so that metering lists can declare the fix as their location</para>
	/// </summary>
	public string? Line2Readout { get; set; }

	/// <summary>
	/// For CRDA, this tells us what to translate interim CRDA scratchpad entries to rather than the actual readout value
	/// </summary>
	public string? EntryFixAbbreviation { get; set; }

	/// <summary>
	/// For CRDA, this tells us what to translate interim CRDA scratchpad entries to rather than the actual readout value
	/// </summary>
	public string? ExitFixAbbreviation { get; set; }
}
