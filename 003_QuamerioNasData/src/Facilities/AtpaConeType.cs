namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The type of cone to draw
/// </summary>
public enum AtpaConeType
{
	/// <summary>
	/// The cone is an Alert Only cone
	/// </summary>
	Alert,

	/// <summary>
	/// The cone is an Alert and Monitor cone
	/// </summary>
	AlertAndMonitor
}
