namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A type of aircraft that the restriction applies to
/// </summary>
public enum RestrictionAircraftType
{
	/// <summary>
	/// Units known to be incapable of 250 knots (excluding Q-400 types)
	/// </summary>
	Unable250Kts,

	/// <summary>
	/// PROPS, which is a combination of Unable250Kts and Q-400 types, ATR 42/72, AT-43/45, Avro RJ85 & AT-76
	/// </summary>
	Props,

	/// <summary>
	/// Q-400 types, ATR 42/72, AT-43/45, Avro RJ85 & AT-76
	/// </summary>
	Turboprops,

	/// <summary>
	/// High-performance turboprops (rather than all aircraft in the OTHER category)
	/// </summary>
	Hptps,

	/// <summary>
	/// All jets
	/// </summary>
	Jets,

	/// <summary>
	/// All aircraft with RNAV capability (check the computer trackable identifier)
	/// </summary>
	Rnav,

	/// <summary>
	/// Any aircraft without RNAV capability
	/// </summary>
	NonRnav
}
