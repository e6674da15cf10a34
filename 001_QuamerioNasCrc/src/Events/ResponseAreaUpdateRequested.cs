/*
 * Scoped event record carrying one string, Text, for the response area.
 */
namespace Quamerio.Nas.Crc.Events;

public record ResponseAreaUpdateRequested(string Text) : IScopedEvent;
