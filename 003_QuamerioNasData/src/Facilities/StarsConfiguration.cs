using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The registered STARS facility configuration for a QUAMERIO member
/// </summary>
public class StarsConfiguration
{
	/// <summary>
	/// A flag for whether 4-character scratchpads are allowed
	/// </summary>
	public bool Allow4CharacterScratchpad { get; set; }

	/// <summary>
	/// A flag for whether the RECAT procedures should be enabled on this facility
	/// </summary>
	public bool RecatEnabled { get; set; }

	/// <summary>
	/// A flag for whether automatic consolidation is enabled on this facility
	/// </summary>
	public bool AutomaticConsolidation { get; set; }

	/// <summary>
	/// The list of areas in the STARS configuration
	/// </summary>
	public List<StarsArea> Areas { get; set; } = [];

	/// <summary>
	/// A list of internal airports, in ICAO code.
	/// </summary>
	public List<string> InternalAirports { get; set; } = [];

	/// <summary>
	/// The list of beacon code banks that can be automatically assigned
	/// </summary>
	public List<StarsBeaconCodeBank> BeaconCodeBanks { get; set; } = [];

	/// <summary>
	/// A list of registered RPCs
	/// </summary>
	public List<Rpc> Rpcs { get; set; } = [];

	/// <summary>
	/// List of rules thatNAS Pro uses to figure out what 3rd line text to auto-populate, per station
	/// </summary>
	public List<ScratchpadRule> PrimaryScratchpadRules { get; set; } = [];

	/// <summary>
	/// List of rules that NAS Pro uses to figure out what 4th line text to auto-populate, per station
	/// </summary>
	public List<ScratchpadRule> SecondaryScratchpadRules { get; set; } = [];

	/// <summary>
	/// The list of RNAV patterns that determine if a flight plan is an RNAV flight plan
	/// </summary>
	public List<string> RnavPatterns { get; set; } = [];

	/// <summary>
	/// The list of the standardized STARS Handoff IDs
	/// </summary>
	public List<StarsHandoffId> StarsHandoffIds { get; set; } = [];

	/// <summary>
	/// A list of the video map IDs that are the display filters in NAS Pro
	/// </summary>
	public List<string> VideoMapIds { get; set; } = [];

	/// <summary>
	/// The list of map groups that determine which maps are initially turned on
	/// </summary>
	public List<StarsMapGroup> MapGroups { get; set; } = [];

	/// <summary>
	/// The list of ATPA volumes
	/// </summary>
	public List<AtpaVolume> AtpaVolumes { get; set; } = [];

	/// <summary>
	/// The list of STARS lists
	/// </summary>
	public List<StarsList> Lists { get; set; } = [];

	/// <summary>
	/// The list of the configuration plans
	/// </summary>
	public List<StarsConfigurationPlan> ConfigurationPlans { get; set; } = [];

	/// <summary>
	/// The list of the TCPs/sectors
	/// </summary>
	public List<Tcp> Tcps { get; set; } = [];

	/// <summary>
	/// A list of the terminal sectors
	/// </summary>
	public List<string> TerminalSectors { get; set; } = [];

	/// <summary>
	/// A list of the implied compound commands
	/// </summary>
	public List<StarsImpliedCompoundCommand> ImpliedCompoundCommands { get; set; } = [];

	/// <summary>
	/// The list of route-based coordinations
	/// </summary>
	public List<RouteBasedCoordination> RouteBasedCoordinations { get; set; } = [];

	/// <summary>
	/// A list of fixes for the STARS displays
	/// <para>
	/// For compatibility reasons, this is different from the larger facility fix set.
	/// </para>
	/// </summary>
	public List<StarsFix> Fixes { get; set; } = [];
}
