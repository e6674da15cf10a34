namespace Quamerio.Nas.Data.VideoMaps;

/// <summary>
/// The symbol style to draw at the specified location
/// </summary>
public enum SymbolStyle
{
	/// <summary>
	/// STARS-specific symbol that we should display a filled red triangle for entries
	/// </summary>
	Obstruction1,

	/// <summary>
	/// STARS-specific symbol that we should display an unfilled red triangle for entries
	/// </summary>
	Obstruction2,

	/// <summary>
	/// STARS-specific symbol that we should display a circle with a plus at its center for entries
	/// </summary>
	Heliport,

	/// <summary>
	/// STARS-specific symbol that we should display a filled trigle in a circle for entries
	/// </summary>
	Nuclear,

	/// <summary>
	/// STARS-specific symbol that we should display a filled triangle in a circle for entries
	/// </summary>
	EmergencyAirport,

	/// <summary>
	/// Slightly eccentric rectangle with divots on opposing corners
	/// </summary>
	Radar,
	/// <summary>
	/// Values follow declaration order, so add new symbols after Dme. Inserting one earlier
	/// renumbers every later member, and data stored as numbers would then no longer match.
	/// </summary>
	Iaf,
	RnavOnlyWaypoint,
	Rnav,
	AirwayIntersections,
	Ndb,
	Vor,
	OtherWaypoints,
	Airport,
	SatelliteAirport,
	Tacan,
	FlightPlanPosition,
	RouteTermination,
	Dme
}
