namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of procedure associated with an adapted route
/// </summary>
public enum AdaptedRouteType
{
	/// <summary>
	/// Departure procedure
	/// </summary>
	Departure,

	/// <summary>
	/// Arrival procedure
	/// </summary>
	Arrival,

	/// <summary>
	/// Both departure and arrival procedures
	/// </summary>
	DepartureArrival
}
