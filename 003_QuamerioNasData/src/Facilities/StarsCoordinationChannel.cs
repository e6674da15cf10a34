using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Defines a coordination channel in STARS
/// </summary>
public class StarsCoordinationChannel
{
	/// <summary>
	/// The coordination channel's unique ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The airport that this coordination channel is defined for
	/// </summary>
	public string AirportId { get; set; }

	/// <summary>
	/// The flight type used in this channel
	/// </summary>
	public StarsFlightType FlightType { get; set; }

	/// <summary>
	/// The list of sending TCPs
	/// </summary>
	public List<string> SendingTcpIds { get; set; } = [];

	/// <summary>
	/// The list of receivers
	/// </summary>
	public List<StarsCoordinationReceiver> Receivers { get; set; } = [];
}
