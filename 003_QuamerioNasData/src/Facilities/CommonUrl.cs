namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Represents a common URL for external resources
/// </summary>
public class CommonUrl
{
    /// <summary>
    /// All members are nullable, so an entry may exist without a name or an address.
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// Display name for the URL
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// The actual URL
    /// </summary>
    public string? Url { get; set; }
}
