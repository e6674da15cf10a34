namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A map shown on the EDST graphic plan display; the client reads none of its fields.
/// </summary>
public class GpdMap
{
    public string? Id { get; set; }

    public string? Name { get; set; }
}
