namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents a receiver in a coordination channel setup
/// </summary>
public class StarsCoordinationReceiver
{
	/// <summary>
	/// The unique key
	/// </summary>
	public string Key { get; set; }

	/// <summary>
	/// The TCP that is the receiver
	/// </summary>
	public string? ReceivingTcpId { get; set; }

	/// <summary>
	/// Whether this flight out of the channel is automatically accepted
	/// </summary>
	public bool AutoAcknowledge { get; set; }
}
