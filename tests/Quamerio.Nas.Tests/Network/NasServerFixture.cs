/*
 * Launches the built server as a child dotnet process on a loopback port, blocks until its /status
 * endpoint answers, and kills it on disposal.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Quamerio.Nas.Tests.Network;

/// <summary>
/// Starts the built stand-in server (stubs/NasServer) on a free port for tests that talk to it; extra
/// arguments (e.g. --entityFile=) go to the server.
/// </summary>
public sealed class NasServerFixture : IDisposable
{
    private readonly Process mProcess;

    public NasServerFixture() : this([])
    {
    }

    public NasServerFixture(params string[] arguments)
    {
        var root = AppContext.BaseDirectory;
        // Walks up from the test output folder until a parent folder holds stubs/NasServer.
        while (!Directory.Exists(Path.Combine(root, "stubs", "NasServer")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        // Binding port 0 lets the OS pick a free port. The listener is stopped so the server can
        // bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        var server = Path.Combine(root, "stubs", "NasServer", "bin", "Debug", "net10.0", "NasServer.dll");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in (string[])[server, "--urls", Url, .. arguments])
        {
            info.ArgumentList.Add(argument);
        }

        mProcess = Process.Start(info)!;
        // Reading the redirected streams keeps the server from blocking on full output pipes.
        mProcess.BeginOutputReadLine();
        mProcess.BeginErrorReadLine();
        using var http = new HttpClient();
        // Retries every 100 ms. After 100 failures, or once the process has exited, the request
        // error propagates out of the constructor.
        for (var i = 0; ; i++)
        {
            try
            {
                http.GetStringAsync(Url + "/status").GetAwaiter().GetResult();
                return;
            }
            catch (HttpRequestException) when (i < 100 && !mProcess.HasExited)
            {
                Thread.Sleep(100);
            }
        }
    }

    public string Url { get; }

    public void Dispose()
    {
        // Kill(true) also ends the child processes started under the dotnet host.
        mProcess.Kill(true);
        mProcess.Dispose();
    }
}
