namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the secondary display window is closed
/// </summary>
public sealed class SecondaryDisplayWindowClosed : IGlobalEvent
{
    /// <summary>
    /// Private constructor keeps Instance the only object, so every publish shares one value.
    /// </summary>
    private SecondaryDisplayWindowClosed()
    {
    }

    public static SecondaryDisplayWindowClosed Instance { get; } = new();
}
