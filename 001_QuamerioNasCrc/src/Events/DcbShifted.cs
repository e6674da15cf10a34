namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the user shifts the DCB.
/// </summary>
public sealed class DcbShifted : IScopedEvent
{
    /// <summary>
    /// The private constructor keeps Instance as the sole, payload-free object.
    /// </summary>
    private DcbShifted() {}
    public static DcbShifted Instance { get; } = new();
}
