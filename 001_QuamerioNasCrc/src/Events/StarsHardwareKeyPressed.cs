namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Raised on a STARS keyboard special key pressed.
/// </summary>
public record StarsHardwareKeyPressed(StarsSpecialKey Key) : IGlobalEvent;
