using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A rule can carry any combination of the three restriction kinds, and each of them is nullable.
/// New rules start in Testing status with no precursor or exclusionary rule IDs.
/// </summary>
public class AutoAtcRule
{
    /// <summary>
    /// PrecursorRules and ExclusionaryRules refer to other rules by this Id, so changing it affects
    /// those references.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Name of the Rule 
    /// </summary>
    /// <example>IZPDX Jet Merge</example>
    public string? Name { get; set; }

    /// <summary>
    /// Criteria about which aircraft should be considered
    /// </summary>
    public AutoAtcRuleCriteria? Criteria { get; set; }

    public AutoAtcDescentRestriction? DescentRestriction { get; set; }

    public AutoAtcDescentCrossingRestriction? DescentCrossingRestriction { get; set; }

    /// <summary>
    /// Descend Via declarations to be assigned with descent restrictions
    /// </summary>
    public AutoAtcDescendVia? DescendVia { get; set; }

    /// <summary>
    /// Determines if the rule is enabled and in testing or not being used
    /// </summary>
    /// <example>Testing</example>
    public AutoAtcRuleStatus Status { get; set; } = AutoAtcRuleStatus.Testing;

    /// <summary>
    /// ID of the position this rule is for
    /// </summary>
    public string? PositionId { get; set; }

    /// <summary>
    /// A list of IDs of rules that must be met before this rule becomes usable
    /// </summary>
    public List<string> PrecursorRules { get; set; } = [];

    /// <summary>
    /// A list of IDs of rules that, if active, will make this rule unusable
    /// </summary>
    public List<string> ExclusionaryRules { get; set; } = [];
}
