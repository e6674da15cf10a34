namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A named runway configuration for ASDE-X safety logic. A new instance is the "limited"
/// configuration a display falls back to when none is set.
/// </summary>
public class AsdexRunwayConfiguration
{
    public string Id { get; set; } = "limited";

    public string Name { get; set; } = "LIMITED";
}
