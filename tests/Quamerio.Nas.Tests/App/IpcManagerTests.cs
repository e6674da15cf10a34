/*
 * Starts one IpcManager as the running instance, holding a session manager that records the
 * profile id passed to RunViaIpc and whether the call came on the Avalonia UI thread. A second
 * IpcManager on a pool thread then calls OpenProfile. Its own session manager throws if it is ever
 * resolved, which shows the profile is handed over instead of opened locally.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class IpcManagerTests
{
    private class SessionManager : ISessionManager
    {
        public TaskCompletionSource<(string ProfileId, bool OnUiThread)> Opened { get; } = new();
        public ClientSession? CurrentSession => null;
        public bool IsSessionStarted => false;
        public void Run() { }
        public Task Run(string profileId) => Task.CompletedTask;
        public Task StartSession(Profile profile) => Task.CompletedTask;
        public Task EndSession(bool switchProfile) => Task.CompletedTask;
        public Task RequestEndSession() => Task.CompletedTask;
        public SectorSpec GetEramSector() => null!;

        public Task RunViaIpc(string profileId)
        {
            // TrySetResult keeps a repeated call from throwing; only the first result counts.
            Opened.TrySetResult((profileId, Dispatcher.UIThread.CheckAccess()));
            return Task.CompletedTask;
        }
    }

    [AvaloniaFact]
    public async Task SecondInstance_HandsProfileToRunningInstance_OnItsUiThread()
    {
        var sessionManager = new SessionManager();
        using var running = new IpcManager(new Lazy<ISessionManager>(sessionManager));
        running.Initialize();

        // Task.Run keeps the sender off the UI thread, so a true flag proves the receiver switched
        // threads.
        await Task.Run(() => new IpcManager(new Lazy<ISessionManager>(() => throw new InvalidOperationException()))
            .OpenProfile("profile-1"));
        // Fails with a TimeoutException if the profile never arrives within 10 seconds.
        var opened = await sessionManager.Opened.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(("profile-1", true), opened);
    }
}
