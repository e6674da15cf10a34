using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// A data transfer object representing an ERAM data block.
/// </summary>
[MessagePackObject]
public record EramDataBlockDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftId,
    [property: Key(2)] EramDataBlockFormat Format,
    [property: Key(3)] EramConflictStatus ConflictStatus,
    [property: Key(4)] LeaderDirection LeaderDirection,
    [property: Key(5)] int LeaderLength,
    [property: Key(6)] HaloType HaloType,
    [property: Key(7)] bool SuppressFourthLine,
    [property: Key(8)] bool IsDwellLocked,
    [property: Key(9)] string? CrrGroup) : IEntity;
