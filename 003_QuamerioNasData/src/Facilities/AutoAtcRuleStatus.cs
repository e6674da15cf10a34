namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// The status of the automatic ATC command
/// </summary>
public enum AutoAtcRuleStatus
{
	/// <summary>
	/// Automation is enabled for this rule
	/// </summary>
	Enabled,

	/// <summary>
	/// This rule is being tested and won't actually send ATC commands to controllers
	/// </summary>
	Testing,

	/// <summary>
	/// Automation is disabled for this rule
	/// </summary>
	Disabled
}
