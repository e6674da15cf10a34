/*
 * Global event record carrying one Point, CursorLocation, copied in by value.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Events;

public record AutoRepeatCursorLocationChanged(Point CursorLocation) : IGlobalEvent;
