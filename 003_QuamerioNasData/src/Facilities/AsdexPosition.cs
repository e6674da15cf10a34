namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// An ASDE-X tower position and the runways it works.
/// </summary>
public class AsdexPosition
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public List<string> RunwayIds { get; set; } = [];
}
