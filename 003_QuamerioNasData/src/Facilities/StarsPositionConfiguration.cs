using MessagePack;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents the configuration for a position/Tcp that uses STARS
/// </summary>
[MessagePackObject]
public class StarsPositionConfiguration
{
	/// <summary>
	/// The ID of the area that is selected for this position
	/// </summary>
	[Key(0)]
	public string? AreaId { get; set; }

	/// <summary>
	/// The color set for this position
	/// </summary>
	[Key(1)]
	public StarsColorSet ColorSet { get; set; }

	/// <summary>
	/// The ID of the TCP for this position
	/// </summary>
	[Key(2)]
	public string? TcpId { get; set; }
}
