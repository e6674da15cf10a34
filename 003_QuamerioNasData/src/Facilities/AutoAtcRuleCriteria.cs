namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Which aircraft an auto ATC rule considers; the client reads none of its fields.
/// </summary>
public class AutoAtcRuleCriteria
{
}
