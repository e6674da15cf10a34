using MessagePack;

namespace Quamerio.Nas.Data.Facilities;

/// <summary>
/// MessagePack identifies SectorId on the wire by key 0, so changing that key breaks data already
/// serialized.
/// </summary>
[MessagePackObject]
public class EramPositionConfiguration
{
    /// <summary>
    /// Sector that the position belongs to
    /// </summary>
    [Key(0)]
    public string? SectorId { get; set; }
}
