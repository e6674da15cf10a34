using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Encapsulates NEXRAD data.
/// </summary>
/// <param name="Data">The data.</param>
/// <param name="TopLeft">The top left point of the map.</param>
/// <param name="Width">The number of bits wide.</param>
/// <param name="Height">The number of bits high.</param>
[MessagePackObject]
public record NexradDataDto(
        [property: Key(0)] byte[] Data,
        [property: Key(1)] GeoPoint TopLeft,
        [property: Key(2)] int Width,
        [property: Key(3)] int Height) : IEntity
{
    /// <summary>
    /// An empty map instance.
    /// </summary>
    [IgnoreMember]
    public static readonly NexradDataDto Empty = new([], GeoPoint.Zero, 0, 0);
}
