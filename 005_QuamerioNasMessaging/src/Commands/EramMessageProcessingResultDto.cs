using MessagePack;

namespace Quamerio.Nas.Messaging.Commands;

/// <summary>
/// The server's answer to an ERAM message: feedback lines for the feedback area (an error when
/// IsSuccess is false) and, for messages that produce one, text for the response area.
/// </summary>
[MessagePackObject]
public record EramMessageProcessingResultDto(
    [property: Key(0)] bool IsSuccess,
    [property: Key(1)] List<string> Feedback,
    [property: Key(2)] string? Response);
