/*
 * MessagePack record carrying ERAM message elements and their source position type; integer keys
 * fix each field's serialized slot.
 */
using System.Collections.Generic;
using MessagePack;
using Quamerio.Nas.Data.Eram;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record ProcessEramMessageDto(
    [property: Key(0)] EramPositionType Source,
    [property: Key(1)] List<EramMessageElement> Elements,
    [property: Key(2)] bool InvertNumericKeypad
);
