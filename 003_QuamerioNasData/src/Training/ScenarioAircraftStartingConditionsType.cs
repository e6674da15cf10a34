namespace Quamerio.Nas.Data.Training;

/// <summary>
/// The type of as-filed conditions to spawn the simulated aircraft in
/// </summary>
public enum ScenarioAircraftStartingConditionsType
{
	/// <summary>
	/// Spawn the aircraft at a specific lat/lng with not descent profile
	/// </summary>
	Coordinates,

	/// <summary>
	/// Spawn the aircraft at its gate
	/// </summary>
	Parking,

	/// <summary>
	/// Spawn the aircraft at a fix or fix/radial/distance
	/// </summary>
	FixOrFrd,
	/// <summary>
	/// Values follow declaration order, so add new starting types after OnFinal to keep stored
	/// numbers.
	/// </summary>
	OnRunway,
	OnFinal
}
