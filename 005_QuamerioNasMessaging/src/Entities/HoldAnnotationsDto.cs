/*
 * Describes a hold at a fix with its direction, turn direction, optional leg length and Efc value,
 * serialized with MessagePack.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// LegLength may be null, and LegLengthInNm flags which unit it is in.
/// </summary>
[MessagePackObject]
public record HoldAnnotationsDto(
    [property: Key(0)] string Fix,
    [property: Key(1)] CompassDirection Direction,
    [property: Key(2)] TurnDirection Turns,
    [property: Key(3)] int? LegLength,
    [property: Key(4)] bool LegLengthInNm,
    [property: Key(5)] int Efc);
