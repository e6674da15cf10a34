/*
 * Checks that MetarRepository downloads reports from the METAR URL supplied through
 * NasConfigurationProvider and publishes MetarReceived only for stations whose report changed. The
 * test edits the server's METAR file between refreshes, so a changed line reaches the next
 * Refresh, and it restores the file in a finally block.
 */
using Avalonia.Headless.XUnit;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Tests.Network;

namespace Quamerio.Nas.Tests.Weather;

[Collection("App")]
public class MetarRepositoryTests
{
    /// <summary>
    /// Each received MetarReceived adds its METAR here, which lets the test count what every
    /// refresh published.
    /// </summary>
    private readonly List<Quamerio.Nas.Common.Metar> mReceived = [];

    public void HandleEvent(MetarReceived evt) => mReceived.Add(evt.Metar);

    [AvaloniaFact]
    public async Task Refresh_PublishesOnlyChangedReports_FromTheConfiguredMetarUrl()
    {
        using var server = new NasServerFixture();
        var downloader = new Downloader();
        var configuration = new NasConfigurationProvider(downloader);
        configuration.OverrideServerUrl(server.Url);
        // Initialize must run after the URL override, so the configuration, and through it the
        // METAR URL, comes from the test server.
        await configuration.Initialize();
        var metars = new MetarRepository(downloader, configuration);
        // The stand-in server reads its METAR file on every request.
        var root = AppContext.BaseDirectory;
        // Walks up from the test binaries until the folder holding stubs/NasServer appears.
        while (!Directory.Exists(Path.Combine(root, "stubs", "NasServer")))
        {
            root = Path.GetDirectoryName(root)!;
        }

        // The file the running server serves from its build output, not the copy in the source
        // folder.
        var file = Path.Combine(root, "stubs", "NasServer", "bin", "Debug", "net10.0", "data", "metars.txt");
        var served = await File.ReadAllTextAsync(file);
        EventBus.Register(this);
        try
        {
            // KXXX has no report, so only two events arrive and its altimeter reads "----".
            await metars.MonitorMetars(["KQMR", "KQMS", "KXXX"]);
            Assert.Equal(["KQMR", "KQMS"], mReceived.Select(m => m.StationId).Order());
            // With true the altimeter has a decimal point, "29.92"; with false it is four bare
            // digits, "2994".
            Assert.Equal("29.92", metars.GetAltimeter("KQMR", true));
            Assert.Equal("2994", metars.GetAltimeter("KQMS", false));
            Assert.Equal("----", metars.GetAltimeter("KXXX", false));
            Assert.Equal("16012G20KT", metars.GetWinds("KQMR"));

            mReceived.Clear();
            await metars.Refresh();
            // Refreshing against an unchanged file publishes nothing.
            Assert.Empty(mReceived);

            // The report is stamped with the current UTC day and time; A2981 is expected to read
            // "29.81".
            var special = $"KQMR {DateTime.UtcNow:ddHHmm}Z 20015KT 3SM BR OVC008 18/17 A2981";
            await File.WriteAllTextAsync(file, string.Join('\n', served.Split('\n').Select(l => l.StartsWith("KQMR") ? special : l)));
            await metars.Refresh();
            var changed = Assert.Single(mReceived);
            Assert.Equal(special, changed.RawMetar);
            Assert.Equal("29.81", metars.GetAltimeter("KQMR", true));
        }
        finally
        {
            // Puts the original file back even if an assertion fails, so later tests read the same
            // reports.
            await File.WriteAllTextAsync(file, served);
            EventBus.Unregister(this);
        }
    }
}
