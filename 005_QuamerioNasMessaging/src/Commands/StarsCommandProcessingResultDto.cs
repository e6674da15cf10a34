/*
 * MessagePack result carrying two nullable error strings, one for display, one for logging.
 */
using MessagePack;

namespace Quamerio.Nas.Messaging.Commands;

[MessagePackObject]
public record StarsCommandProcessingResultDto([property: Key(0)] string? DisplayError, [property: Key(1)] string? LogError);
