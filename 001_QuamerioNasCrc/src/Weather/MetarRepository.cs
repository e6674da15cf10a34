/*
 * Keeps the latest METAR for each station that has been asked to be monitored, and publishes a
 * MetarReceived event whenever a station's report changes. MonitorMetars fetches newly added
 * stations at once, and a dispatcher timer refetches every monitored station on each tick.
 * RequestMetar fetches one station on demand, and the result also updates the store and can
 * publish an event. Each path goes through Fetch, which downloads from the configured METAR URL,
 * parses line by line and logs a warning instead of throwing when a request fails.
 */
using Avalonia.Threading;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;

namespace Quamerio.Nas.Crc.Weather;

/// <summary>
/// Holds the latest METAR of each monitored station, fetched from the weather URL the NAS
/// configuration names and refreshed every few minutes; each new report is published.
/// </summary>
public class MetarRepository : IMetarRepository
{
    private static readonly TimeSpan REFRESH_INTERVAL = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Station ids are compared case-insensitively here and in the monitored set, so "kjfk" and
    /// "KJFK" are one station.
    /// </summary>
    private readonly Dictionary<string, Quamerio.Nas.Common.Metar> mMetars = new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<string> mMonitoredStations = new(StringComparer.OrdinalIgnoreCase);
    private readonly IDownloader mDownloader;
    private readonly INasConfigurationProvider mNasConfigurationProvider;
    private readonly DispatcherTimer mRefreshTimer = new() { Interval = REFRESH_INTERVAL };

    public MetarRepository(IDownloader downloader, INasConfigurationProvider nasConfigurationProvider)
    {
        mDownloader = downloader;
        mNasConfigurationProvider = nasConfigurationProvider;
        // The handler awaits Fetch, which catches its own errors, so a failed refresh only logs
        // and the timer keeps running.
        mRefreshTimer.Tick += async (_, _) => await Refresh();
        mRefreshTimer.Start();
    }

    public async Task<string> RequestMetar(string station)
    {
        // The station is fetched whether or not it is monitored, and a parsed report is also
        // stored and, if new, published.
        var metars = await Fetch([station]);
        // Returns the first report parsed from the response, or an empty string when the download
        // fails or no line parses.
        return metars.FirstOrDefault()?.RawMetar ?? "";
    }

    public Task MonitorMetar(string station) => MonitorMetars([station]);

    public async Task MonitorMetars(List<string> stations)
    {
        // HashSet.Add returns false for a station already monitored, so only blank-free, newly
        // added stations are fetched now; the others wait for the next timer tick.
        var added = stations.Where(s => !string.IsNullOrWhiteSpace(s) && mMonitoredStations.Add(s)).ToList();
        if (added.Count > 0)
        {
            await Fetch(added);
        }
    }

    public string GetAltimeter(string station, bool addDecimal)
    {
        // Without a held report, the placeholder matches the requested format: "--.--" with a
        // decimal point, "----" without.
        return GetMetar(station)?.GetAltimeterString(addDecimal) ?? (addDecimal ? "--.--" : "----");
    }

    public Quamerio.Nas.Common.Metar? GetMetar(string station) => mMetars.GetValueOrDefault(station);

    public string GetWinds(string station) => GetMetar(station)?.Wind ?? "";

    /// <summary>
    /// Makes no request when no station is monitored.
    /// </summary>
    public Task Refresh() => mMonitoredStations.Count == 0 ? Task.CompletedTask : Fetch(mMonitoredStations.ToList());

    /// <summary>
    /// A report that differs from the one held replaces it and is published; lines that are not
    /// METARs are skipped.
    /// </summary>
    private async Task<List<Quamerio.Nas.Common.Metar>> Fetch(List<string> stations)
    {
        var received = new List<Quamerio.Nas.Common.Metar>();
        try
        {
            // The station ids are joined with commas and appended to the configured URL, so the
            // stations KJFK and KBOS become "KJFK,KBOS".
            var text = await mDownloader.DownloadStringAsync(mNasConfigurationProvider.GetMetarUrl() + string.Join(',', stations));
            foreach (var line in text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                Quamerio.Nas.Common.Metar metar;
                try
                {
                    metar = new Quamerio.Nas.Common.Metar(line);
                }
                catch (FormatException)
                {
                    // Lines the Metar constructor rejects with a FormatException are skipped;
                    // other parse errors fall through to the outer catch and end the whole fetch.
                    continue;
                }

                // Unchanged reports are still returned to the caller, so RequestMetar sees them
                // even though nothing is published.
                received.Add(metar);
                if (mMetars.TryGetValue(metar.StationId, out var held) && held.RawMetar == metar.RawMetar)
                {
                    continue;
                }

                mMetars[metar.StationId] = metar;
                EventBus.Publish(this, new MetarReceived(metar));
            }
        }
        catch (Exception ex)
        {
            // The reports parsed before the failure are kept and returned.
            Log.Warning(ex, "Error fetching METARs for {Stations}", stations);
        }

        return received;
    }
}
