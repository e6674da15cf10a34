/*
 * Carries the data for starting a session as a MessagePack object: facility and position
 * identifiers, role, requested rating, client details, and ERAM and pseudo-controller flags.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Commands
{
    /// <summary>
    /// Integer Key attributes make MessagePack encode fields by position, so renumbering keys
    /// breaks compatibility with peers using the old layout.
    /// </summary>
    [MessagePackObject]
    public record StartSessionDto(
        [property: Key(0)] string ArtccId,
        [property: Key(1)] string FacilityId,
        [property: Key(2)] string PositionId,
        [property: Key(3)] PositionRole Role,
        [property: Key(4)] NetworkRating RequestedRating,
        [property: Key(5)] string? ClientName,
        [property: Key(6)] string ClientVersion,
        [property: Key(7)] string RealName,
        [property: Key(8)] string ControllerInfo,
        [property: Key(9)] string SysUid,
        [property: Key(10)] EramPositionType? EramPositionType,
        [property: Key(11)] bool IsPseudoController);
}
