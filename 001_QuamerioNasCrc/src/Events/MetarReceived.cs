/*
 * Event record carrying one Metar; equality defers to Metar's own Equals.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Events;

public record MetarReceived(Metar Metar) : IGlobalEvent;
