using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Events;

public record StartupStatusChanged(string Status) : IGlobalEvent;

public record NotificationPosted(string Message) : IGlobalEvent;

public record ErrorOccurred(string Error) : IGlobalEvent;

/// <summary>
/// IsPrimary tells whether the primary position changed, rather than a secondary one.
/// </summary>
public record ActivePositionChanged(Position OldPosition, Position NewPosition, bool IsPrimary) : IGlobalEvent;
