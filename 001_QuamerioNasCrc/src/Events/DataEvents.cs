/*
 * Declares profile and client-session events. ProfileCreated carries the new Profile and a Launch
 * flag, while the rename and session start/end events carry no data and each reuses one shared
 * Instance.
 */
using Quamerio.Nas.Crc.Profiles;

namespace Quamerio.Nas.Crc.Events;
public record ProfileCreated(Profile Profile, bool Launch) : IGlobalEvent;
public sealed class ProfileRenamed : IGlobalEvent
{
    // force singleton
    private ProfileRenamed()
    { }

    public static ProfileRenamed Instance { get; } = new();
}
public sealed class ClientSessionStarted : IGlobalEvent
{
    // force singleton
    private ClientSessionStarted()
    { }

    public static ClientSessionStarted Instance { get; } = new();
}
public sealed class ClientSessionEnded : IGlobalEvent
{
    // force singleton
    private ClientSessionEnded()
    { }

    public static ClientSessionEnded Instance { get; } = new();
}
