using Avalonia.Controls;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Sessions;

/// <summary>
/// One working session on a profile: the position worked, its displays and its connection. This
/// holds the state the session manager and presence read; the displays and connection come with
/// the display window and networking.
/// </summary>
public partial class ClientSession : IDisposable
{
    public ClientSession(Profile profile)
    {
        Profile = profile;
    }

    public Profile Profile { get; }
    public Facility? PrimaryFacility { get; private set; }
    public Position? PrimaryPosition { get; private set; }
    public DisplayType PrimaryDisplayType { get; private set; }
    public Window? PrimaryDisplayWindow { get; private set; }
    public bool IsPrimaryPositionSet => PrimaryPosition != null;
    public bool IsConnected { get; private set; }
    public bool IsObserver { get; private set; }
    public bool IsServerSessionStarted { get; private set; }
    public bool IsServerSessionActive { get; private set; }
    public Artcc Artcc { get; private set; } = null!;

    public Task Start()
    {
        EventBus.Register(this);
        OpenToolWindows();
        EventBus.Publish(this, ClientSessionStarted.Instance);
        return Task.CompletedTask;
    }

    public Task End()
    {
        EventBus.Publish(this, ClientSessionEnded.Instance);
        return Task.CompletedTask;
    }

    public Task RequestEnd()
    {
        return End();
    }

    public void HandleEvent(Connected evt) => IsConnected = true;

    public void HandleEvent(Disconnected evt)
    {
        IsConnected = false;
        IsServerSessionStarted = false;
        IsServerSessionActive = false;
    }

    public void HandleEvent(ServerSessionStarted evt) => IsServerSessionStarted = true;

    public void HandleEvent(ServerSessionActivated evt) => IsServerSessionActive = true;

    public void HandleEvent(ServerSessionDeactivated evt) => IsServerSessionActive = false;

    public void HandleEvent(ServerSessionEnded evt)
    {
        IsServerSessionStarted = false;
        IsServerSessionActive = false;
    }

    partial void OpenToolWindows();

    public void Dispose()
    {
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
