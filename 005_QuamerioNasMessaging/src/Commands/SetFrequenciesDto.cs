/*
 * MessagePack record holding separate integer lists of transmit and receive frequencies.
 */
using System.Collections.Generic;
using MessagePack;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record SetFrequenciesDto(
    [property: Key(0)] List<int> TransmitFrequencies,
    [property: Key(1)] List<int> ReceiveFrequencies
);
