/*
 * A scoped request for an ERAM display to show the given cursor type.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram;

namespace Quamerio.Nas.Crc.Events;

public record EramCursorChangeRequested(CursorType CursorType) : IScopedEvent;
