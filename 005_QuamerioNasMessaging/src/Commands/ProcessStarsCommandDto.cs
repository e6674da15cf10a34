/*
 * MessagePack record for one STARS command: its type, sending sector, parameter text, up to two
 * optional clicked items, and keypad inversion flag.
 */
using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record ProcessStarsCommandDto(
    [property: Key(0)] SectorSpec FromSector,
    [property: Key(1)] StarsCommandType Type,
    [property: Key(2)] string ParameterString,
    [property: Key(3)] StarsClickedItem? ClickedItem1,
    [property: Key(4)] StarsClickedItem? ClickedItem2,
    [property: Key(5)] bool InvertNumericKeypad
);
