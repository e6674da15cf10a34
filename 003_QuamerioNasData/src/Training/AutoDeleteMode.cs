namespace Quamerio.Nas.Data.Training;

/// <summary>
/// Determines how we delete the flight from the sim
/// </summary>
public enum AutoDeleteMode
{
	/// <summary>
	/// Don't automatically delete the flight
	/// </summary>
	None,

	/// <summary>
	/// On landing, start a countdown to flight deletion and remove the flight, screenshot, and include it in the session summary
	/// <para>Wait until departure time to despawn</para>
	/// </summary>
	OnLanding,

	/// <summary>
	/// When the aircraft lands, remove it from the flight board but wait until it reaches a parking area to screenshot and summarize it
	/// </summary>
	Parked
}
