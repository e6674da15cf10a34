using System.IO.Pipes;
using Avalonia.Threading;
using Serilog;
using Quamerio.Nas.Crc.Sessions;

namespace Quamerio.Nas.Crc.Io;

/// <summary>
/// Hands a profile id from a second start to the running instance over a named pipe (a local
/// socket on Linux and macOS). The running instance opens the profile on the UI thread; the session
/// manager is only needed there, so the sending instance does not create one.
/// </summary>
public class IpcManager : IIpcManager, IDisposable
{
    private const int CONNECT_TIMEOUT_MS = 5000;

    private static readonly string sPipeName = "Quamerio.Nas.Crc.Ipc." + Environment.UserName;

    private readonly Lazy<ISessionManager> mSessionManager;
    private readonly CancellationTokenSource mCancellation = new();

    public IpcManager(Lazy<ISessionManager> sessionManager)
    {
        mSessionManager = sessionManager;
    }

    public void Initialize()
    {
        Log.Information("Listening for profile requests on pipe {PipeName}", sPipeName);
        _ = Task.Run(Listen);
    }

    public void OpenProfile(string profileId)
    {
        using var client = new NamedPipeClientStream(".", sPipeName, PipeDirection.Out);
        client.Connect(CONNECT_TIMEOUT_MS);
        using var writer = new StreamWriter(client);
        writer.WriteLine(profileId);
        writer.Flush();
        Log.Information("Handed profile {ProfileId} to the running instance", profileId);
    }

    private async Task Listen()
    {
        while (!mCancellation.IsCancellationRequested)
        {
            try
            {
                await using var server = new NamedPipeServerStream(sPipeName, PipeDirection.In, 1,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await server.WaitForConnectionAsync(mCancellation.Token);
                using var reader = new StreamReader(server);
                var profileId = await reader.ReadLineAsync(mCancellation.Token);
                if (string.IsNullOrEmpty(profileId))
                {
                    continue;
                }

                Log.Information("Received request to open profile {ProfileId}", profileId);
                await Dispatcher.UIThread.InvokeAsync(() => mSessionManager.Value.RunViaIpc(profileId));
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error handling a profile request from another instance");
            }
        }
    }

    public void Dispose()
    {
        mCancellation.Cancel();
        GC.SuppressFinalize(this);
    }
}
