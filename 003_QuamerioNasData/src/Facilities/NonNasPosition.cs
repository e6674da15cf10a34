namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// A position of a non-NAS facility (server side only).
/// </summary>
public class NonNasPosition
{
    public string? Id { get; set; }

    public string? Name { get; set; }
}
