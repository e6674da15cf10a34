using System.Text.Json.Serialization;

namespace Quamerio.Nas.Data.AircraftSpecs;

/// <summary>
/// Represents the basic properties about an aircraft type
/// </summary>
/// <param name="TypeCode">The aircraft type code</param>
/// <param name="Make">The manufacturer of the aircraft</param>
/// <param name="Model">The model of the aircraft</param>
/// <param name="Description">The full description of the aircraft engine set, gear type, and model</param>
/// <param name="WakeTurbulenceCategory">The wake turbulence category of the aircraft</param>
/// <param name="WakeTurbulenceGroup">The wake turbulence group. On aircraft that have different weight configurations, this may be "MEDIUM-HEAVY" instead of just "MEDIUM"</param>
/// <param name="AircraftDescription">A simplified aircraft description, including the number of engines</param>
/// <param name="EngineCount">The number of engines on this aircraft</param>
/// <param name="EngineType">The type of engine on this aircraft</param>
/// <remarks>
/// <para>The aircraft type code. For example, the Boeing 747-400.</para>
/// <para>Some aircraft are listed as multiple types. For example, the L-1011 is L101 for the original model and L10T for the tri-jet variant with a
/// trim tank in the tail. In this case, the original model is 8/J, while the tri-jet model is 8/H.
/// It is important that you double-check the ACF before adding it to your scenario!
/// </para>
/// <para>
/// ATC Groups note that any aircraft listed as "NOT USABLE" under WTG should NOT be used for IFR flights
/// </para>
/// </remarks>
public record AircraftSpec(
	string TypeCode,
	string Make,
	string Model,
	string Description,
	string WakeTurbulenceCategory,
	string WakeTurbulenceGroup,
	string AircraftDescription,
	string EngineCount,
	string EngineType
)
{
	/// <summary>
	/// The aircraft type code. For example, the Boeing 747-400.
	/// <para>Some aircraft are listed as multiple types. For example, the L-1011 is L101 for the original model and L10T for the tri-jet variant with a
	/// trim tank in the tail. In this case, the original model is 8/J, while the tri-jet model is 8/H.
	/// It is important that you double-check the ACF before adding it to your scenario!</para>
	/// </summary>
	[JsonPropertyName("Designator")]
	public string TypeCode { get; init; } = TypeCode;

	/// <summary>
	/// The manufacturer of the aircraft
	/// </summary>
	[JsonPropertyName("ManufacturerCode")]
	public string Make { get; init; } = Make;
	
	/// <summary>
	/// The model of the aircraft
	/// </summary>
	[JsonPropertyName("ModelFullName")]
	public string Model { get; init; } = Model;
	
	/// <summary>
	/// The full description of the aircraft engine set, gear type, and model
	/// </summary>
	[JsonPropertyName("Description")]
	public string Description { get; init; } = Description;
	
	/// <summary>
	/// The wake turbulence category of the aircraft
	/// </summary>
	[JsonPropertyName("WTC")]
	public string WakeTurbulenceCategory { get; init; } = WakeTurbulenceCategory;
	
	/// <summary>
	/// The wake turbulence group. On aircraft that have different weight configurations, this
	/// may be "MEDIUM-HEAVY" instead of just "MEDIUM"
	/// </summary>
	[JsonPropertyName("WTG")]
	public string WakeTurbulenceGroup { get; init; } = WakeTurbulenceGroup;
	
	/// <summary>
	/// A simplified aircraft description, including the number of engines
	/// </summary>
	[JsonPropertyName("AircraftDescription")]
	public string AircraftDescription { get; init; } = AircraftDescription;
	
	/// <summary>
	/// The number of engines on this aircraft
	/// </summary>
	[JsonPropertyName("EngineCount")]
	public string EngineCount { get; init; } = EngineCount;
	
	/// <summary>
	/// The type of engine on this aircraft
	/// </summary>
	[JsonPropertyName("EngineType")]
	public string EngineType { get; init; } = EngineType;

}
