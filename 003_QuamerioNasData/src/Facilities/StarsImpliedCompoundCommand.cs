using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// An implied compound command that is applicable to a facility
/// </summary>
public class StarsImpliedCompoundCommand
{
	/// <summary>
	/// The ID
	/// </summary>
	public string Id { get; set; }

	/// <summary>
	/// The command string
	/// </summary>
	public string CommandString { get; set; }

	/// <summary>
	/// The configuration plan that this is only valid in, or null if all configurations
	/// </summary>
	public string? ConfigurationPlan { get; set; }

	/// <summary>
	/// The entry fix required to run this command, or null if any entry fix is acceptable
	/// </summary>
	public string? EntryFix { get; set; }

	/// <summary>
	/// The exit fix required to run this command, or null if any exit fix is acceptable
	/// </summary>
	public string? ExitFix { get; set; }

	/// <summary>
	/// The flight type required to run this command
	/// </summary>
	public StarsFlightType FlightType { get; set; }

	/// <summary>
	/// The exact scratchpad 1 required to run this command, or null if any value is acceptable
	/// </summary>
	public string? ScratchPad1 { get; set; }

	/// <summary>
	/// The exact scratchpad 2 required to run this command, or null if any value is acceptable
	/// </summary>
	public string? ScratchPad2 { get; set; }

	/// <summary>
	/// The required local leader direction, or null if any value is acceptable
	/// </summary>
	public LeaderDirection? LocalLeader { get; set; }

	/// <summary>
	/// The required global leader direction, or null if any value is acceptable
	/// </summary>
	public LeaderDirection? GlobalLeader { get; set; }
}
