namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Raised on a STARS keyboard special key released.
/// </summary>
public record StarsHardwareKeyReleased(StarsSpecialKey Key) : IGlobalEvent;
