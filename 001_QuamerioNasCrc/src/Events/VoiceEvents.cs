using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Global events reach every registered object, whatever its scope.
/// </summary>
public record TransceiverSetAdded(TransceiverSet TransceiverSet) : IGlobalEvent;

public record TransceiverSetDeleted(TransceiverSet TransceiverSet) : IGlobalEvent;

public record TransceiverSetStateChanged(TransceiverSet TransceiverSet) : IGlobalEvent;

/// <summary>
/// Carries no data, so every publish uses the one shared Instance.
/// </summary>
public sealed class VoiceServerConnected : IGlobalEvent
{
    private VoiceServerConnected() { }

    public static VoiceServerConnected Instance { get; } = new();
}

public sealed class VoiceServerDisconnected : IGlobalEvent
{
    private VoiceServerDisconnected() { }

    public static VoiceServerDisconnected Instance { get; } = new();
}
