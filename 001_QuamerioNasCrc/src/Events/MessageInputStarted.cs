namespace Quamerio.Nas.Crc.Events;

public sealed class MessageInputStarted : IScopedEvent
{
    /// <summary>
    /// Carries no data, so every publish uses the one shared Instance.
    /// </summary>
    private MessageInputStarted() { }

    public static MessageInputStarted Instance { get; } = new();
}
