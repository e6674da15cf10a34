/*
 * Points NavDataUpdater at a local HttpListener that serves a fixed body and counts requests. The
 * configuration reports serial 3. Two runs must leave the body in the nav data file, write "3" to
 * the serial file, and make only one request, because the second run finds the stored serial
 * already current. Each test instance uses its own temp install folder, set on the process-wide
 * PathProvider.
 */
using System.Net;
using System.Net.Sockets;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class NavDataUpdaterTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder and server.
    /// </summary>
    private readonly string mFolder = Directory.CreateTempSubdirectory("crc-navdata").FullName;
    private readonly HttpListener mServer = new();
    private int mRequests;

    private class Configuration(string url) : INasConfigurationProvider
    {
        public int GetNavDataSerial() => 3;
        public string GetNavDataUrl() => url;
        public Task Initialize() => Task.CompletedTask;
        public void OverrideServerUrl(string serverUrl) { }
        public string GetDataApiBaseUrl() => "";
        public string GetMetarUrl() => "";
        public string GetAliasesUrl(string artccId) => "";
        public string GetVideoMapUrl(string artccId, string videoMapId) => "";
        public string GetTowerCabImageUrl(string artccId, string airportId, bool highRes) => "";
        public int GetAircraftSpecsSerial() => 0;
        public string GetAircraftSpecsUrl() => "";
        public int GetAircraftCwtSerial() => 0;
        public string GetAircraftCwtUrl() => "";
        public IEnumerable<NasEnvironment> GetEnvironments() => [];
    }

    public NavDataUpdaterTests()
    {
        PathProvider.SetInstallPath(mFolder);
    }

    [Fact]
    public async Task Run_DownloadsNewerNavDataIntoDataFolder_Once()
    {
        // Four bytes are enough to check that the file holds exactly what was served.
        var url = Serve([1, 2, 3, 4]);
        var updater = new NavDataUpdater(new Downloader(), new Configuration(url));

        await updater.Run();
        await updater.Run();

        Assert.Equal([1, 2, 3, 4], await File.ReadAllBytesAsync(PathProvider.NavDataFilePath));
        Assert.Equal("3", await File.ReadAllTextAsync(PathProvider.NavDataSerialFilePath));
        Assert.Equal(1, mRequests);
    }

    private string Serve(byte[] body)
    {
        // Port 0 makes the OS pick a free port. The listener is stopped right away so HttpListener
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var url = $"http://127.0.0.1:{port}/nav-data/";
        mServer.Prefixes.Add(url);
        mServer.Start();
        _ = Task.Run(async () =>
        {
            while (mServer.IsListening)
            {
                var context = await mServer.GetContextAsync();
                // Incremented on the serving thread and read on the test thread, so the update is
                // atomic.
                Interlocked.Increment(ref mRequests);
                // The response is sized to the body so the client reads exactly those bytes.
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return url;
    }

    public void Dispose()
    {
        // Closing the listener ends the serving loop before the temp folder is deleted.
        mServer.Close();
        Directory.Delete(mFolder, true);
    }
}
