namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of route
/// </summary>
public enum LocationRestrictionType
{
	/// <summary>
	/// A restriction to this fix
	/// </summary>
	Fix,

	/// <summary>
	/// A restriction TO the boundary of this facility (entry restriction to the airport for STARS)
	/// </summary>
	Boundary,

	/// <summary>
	/// A restriction FROM this TCP
	/// <para>
	/// Often, the restriction is something like "expected to cross the fix at or below 13000, except..."
	/// which isn't defined using our fix rules because it requires it to be in this STARS configuration
	/// for next week. I don't want to force an update in the STCA/LoA configuration just to add one constraint
	/// in another facility.
	/// </para>
	/// </summary>
	Tcp
}
