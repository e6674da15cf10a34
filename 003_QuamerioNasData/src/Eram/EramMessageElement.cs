using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Data.Eram;

/// <summary>
/// One element of an ERAM message: either typed text or a pick, where the pick names what was hit
/// (a full or conflict data block's track, a paired or unpaired beacon target, a primary target
/// symbol) and where.
/// </summary>
[MessagePackObject]
public record EramMessageElement(
    [property: Key(0)] string? Text,
    [property: Key(1)] string? FdbTrack,
    [property: Key(2)] string? CdbTrack,
    [property: Key(3)] string? PairedBeaconTarget,
    [property: Key(4)] string? UnpairedBeaconTarget,
    [property: Key(5)] string? PrimaryTargetSymbol,
    [property: Key(6)] GeoPoint? Location);
