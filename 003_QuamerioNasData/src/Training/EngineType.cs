namespace Quamerio.Nas.Data.Training;

/// <summary>
/// The type of aircraft engine
/// </summary>
public enum EngineType
{
	/// <summary>
	/// Piston properllers
	/// </summary>
	Piston,

	/// <summary>
	/// Prop jets
	/// </summary>
	Turboprop,
	
	/// <summary>
	/// Jets
	/// </summary>
	Jet
}
