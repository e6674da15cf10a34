namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// Every member is nullable and starts unset, so a pair may arrive with no runway or hold-short
/// reference at all.
/// </summary>
public class AsdexHoldShortRunwayPair
{
    /// <summary>
    /// Unique identifier
    /// </summary>
    public string? Id { get; set; }

    /// <summary>
    /// A unique identifier to each runway that an arrival departure runway can be lined up to
    /// </summary>
    public string? ArrivalRunwayId { get; set; }

    /// <summary>
    /// A string that references the part of the runway where the arrival departure runway will hold short
    /// </summary>
    public string? HoldShortId { get; set; }
}
