/*
 * Defines MessagePack records for a coordination list, which holds its receivers and its items.
 * The integer Key attributes set each field's position in the serialized form, so renumbering or
 * reusing a key breaks reading of data already written.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a data transfer object for a STARS coordination list.
/// </summary>
[MessagePackObject]
public record StarsCoordinationListDto(
    [property: Key(0)] string Id,
    [property: Key(1)] List<StarsCoordinationReceiverDto> Receivers,
    [property: Key(2)] List<StarsCoordinationListItemDto> Items) : IEntity;

/// <summary>
/// One entry of a coordination list: an aircraft with a status, message, expiry time and
/// originating Tcp. Unlike the list record, it does not implement IEntity.
/// </summary>
[MessagePackObject]
public record StarsCoordinationListItemDto(
    [property: Key(0)] string Id,
    [property: Key(1)] string AircraftId,
    [property: Key(2)] StarsCoordinationStatus Status,
    [property: Key(3)] string Message,
    [property: Key(4)] DateTime ExpireTime,
    [property: Key(5)] Tcp OriginTcp,
    [property: Key(6)] string ExitFix,
    [property: Key(7)] bool WasAutomaticRelease);

/// <summary>
/// A Tcp that receives the list, with a flag for automatic acknowledgement.
/// </summary>
[MessagePackObject]
public record StarsCoordinationReceiverDto(
    [property: Key(0)] Tcp Tcp,
    [property: Key(1)] bool AutoAcknowledge);
