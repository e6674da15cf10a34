using Quamerio.Nas.Data.Facilities.Tdls;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// General central TDLS configuration
/// </summary>
public class TdlsConfiguration
{
	/// <summary>
	/// Whether departure controller configs are enabled in the facility, which adds a step onto the TDLS clearance process
	/// </summary>
	public bool DclOpConfigsEnabled { get; set; }

	/// <summary>
	/// The list TDLS operational configs that are supported
	/// </summary>
	public List<OpConfig> OpConfigs { get; set; } = [];

	/// <summary>
	/// The list of SIDs
	/// </summary>
	public List<TdlsSid> Sids { get; set; } = [];

	/// <summary>
	/// Whether the SID portion of the feeder fix name is mandatory
	/// </summary>
	public bool MandatorySid { get; set; } = true;

	/// <summary>
	/// Whether controllers are required to specify information to expect
	/// </summary>
	public bool MandatoryExpect { get; set; } = true;

	/// <summary>
	/// Whether controllers are required to specify the initial climbout speed
	/// </summary>
	public bool MandatoryClimbout { get; set; }

	/// <summary>
	/// Whether controllers are required to specify the initial climbvia description
	/// </summary>
	public bool MandatoryClimbvia { get; set; }

	/// <summary>
	/// Whether controllers are required to specify the initial altitude
	/// </summary>
	public bool MandatoryInitialAlt { get; set; }

	/// <summary>
	/// Whether controllers are required to specify the departure frequency
	/// </summary>
	public bool MandatoryDepFreq { get; set; }

	/// <summary>
	/// Whether controllers are required to specify contact information
	/// </summary>
	public bool MandatoryContactInfo { get; set; }

	/// <summary>
	/// Whether controllers are required to specify local information
	/// </summary>
	public bool MandatoryLocalInfo { get; set; }

	/// <summary>
	/// Obvious purpose
	/// </summary>
	public string? DefaultSidId { get; set; }

	/// <summary>
	/// Obvious purpose
	/// </summary>
	public string? DefaultTransitionId { get; set; }

	/// <summary>
	/// The list of climbout values
	/// </summary>
	public List<TdlsClearanceValue> Climbouts { get; set; } = [];

	/// <summary>
	/// The list of climbvia values
	/// </summary>
	public List<TdlsClearanceValue> Climbvias { get; set; } = [];

	/// <summary>
	/// The list of initial alt values
	/// </summary>
	public List<TdlsClearanceValue> InitialAlts { get; set; } = [];

	/// <summary>
	/// The list of dep freq values
	/// </summary>
	public List<TdlsClearanceValue> DepFreqs { get; set; } = [];

	/// <summary>
	/// The list of expect values
	/// </summary>
	public List<TdlsClearanceValue> Expects { get; set; } = [];

	/// <summary>
	/// The list of contact info values
	/// </summary>
	public List<TdlsClearanceValue> ContactInfos { get; set; } = [];

	/// <summary>
	/// The list of local info values
	/// </summary>
	public List<TdlsClearanceValue> LocalInfos { get; set; } = [];
}
