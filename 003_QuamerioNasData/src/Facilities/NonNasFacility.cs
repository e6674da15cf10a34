using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// This data entity should only be used on the server-side for non-NAS facilities such as towers and other QUAMERIO controlled fly-in positions.
/// </summary>
public class NonNasFacility
{
    public string? Id { get; set; }

    public string? Name { get; set; }

    /// <summary>
    /// Starts empty. IsOceanic defaults to false, and the owning ARTCC, country code and CAATS ID
    /// may all be null.
    /// </summary>
    public List<NonNasPosition> Positions { get; set; } = [];

    public bool IsOceanic { get; set; }

    public string? OwningArtccId { get; set; }

    /// <summary>
    /// 3-letter code
    /// </summary>
    public string? CountryCode { get; set; }

    /// <summary>
    /// ICAO code
    /// </summary>
    public string? CaatsAccId { get; set; }
}
