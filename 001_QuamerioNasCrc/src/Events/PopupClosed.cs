/*
 * Scoped event record whose only data is one boolean, Picked.
 */
namespace Quamerio.Nas.Crc.Events;

public record PopupClosed(bool Picked) : IScopedEvent;
