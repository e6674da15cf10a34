namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Sent when the selected map group is changed.
/// </summary>
public sealed class ActiveMapGroupChanged : IScopedEvent
{
    /// <summary>
    /// Carries no data; the private constructor leaves Instance as the only object.
    /// </summary>
    private ActiveMapGroupChanged() {}
    public static ActiveMapGroupChanged Instance { get; } = new();
}
