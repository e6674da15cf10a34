namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// An ARTCC restriction entry; the client reads none of its fields.
/// </summary>
public class Restriction
{
    public string? Id { get; set; }
}
