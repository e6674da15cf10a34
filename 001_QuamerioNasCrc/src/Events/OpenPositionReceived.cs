/*
 * Event record wrapping one OpenPositionDto from the messaging entities namespace.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Events;

public record OpenPositionReceived(OpenPositionDto OpenPosition) : IGlobalEvent;
