namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of flight
/// </summary>
public enum RestrictionFlightType
{
	/// <summary>
	/// Arrivals to or THROUGH this facility
	/// </summary>
	Arrivals,

	/// <summary>
	/// Departures out of to THROUGH this facility
	/// </summary>
	Departures,

	/// <summary>
	/// Flights flying over or THROUGH this facility
	/// </summary>
	Overflights
}
