/*
 * Downloads the NAS configuration JSON, merges in any environments from a local development file,
 * then downloads the status document named in that configuration to collect METAR URLs. The
 * getters either return configuration values or build resource URLs by joining a base URL with
 * ARTCC, airport or map identifiers. OverrideServerUrl must run before Initialize to change the
 * source. Initialize must finish before any getter, because they all read state it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

using Serilog;

using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.NasData;

public class NasConfigurationProvider : INasConfigurationProvider
{
    private const string NAS_CONFIGURATION_URL = "https://config.service.example/";
    private NasConfiguration mNasConfiguration;
    /// <summary>
    /// Starts at the default and is replaced only by OverrideServerUrl; Initialize reads it once.
    /// </summary>
    private string mConfigurationUrl = NAS_CONFIGURATION_URL;

    /// <summary>
    /// Filled from the status document during Initialize; calling Initialize again appends to this
    /// list rather than replacing it.
    /// </summary>
    private readonly List<string> mMetarUrls;
    private readonly IDownloader mDownloader;

    public NasConfigurationProvider(IDownloader downloader)
    {
        mMetarUrls = [];
        mDownloader = downloader;
    }

    public async Task Initialize()
    {
        // Download and set NAS configuration
        Log.Information("Initializing NAS configuration provider");
        EventBus.Publish(this, new StartupStatusChanged("Initializing NAS configuration provider"));

        // Shared by the configuration and development files: JSON names are camelCase and enums
        // are written as strings.
        var serializerOptions = new JsonSerializerOptions
        {
            IgnoreReadOnlyProperties = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() }
        };

        Log.Information("Loading NAS configuration from {Url}", mConfigurationUrl);
        var json = await mDownloader.DownloadStringAsync(mConfigurationUrl);
        mNasConfiguration = JsonSerializer.Deserialize<NasConfiguration>(json, serializerOptions) ??
                            throw new ApplicationException("Could not deserialize NAS configuration.");

        // See if we're running in development mode and have sideloaded any
        // environments, and if so, load them
        if (File.Exists(PathProvider.DevEnvironmentsFilePath))
        {
            Log.Information("Loading development environments from {Path}", PathProvider.DevEnvironmentsFilePath);
            var devJson = await File.ReadAllTextAsync(PathProvider.DevEnvironmentsFilePath);
            var envs = JsonSerializer.Deserialize<List<NasEnvironment>>(devJson, serializerOptions) ??
                       throw new ApplicationException("Could not deserialize development environments JSON.");
            // foreach env, add to config.Environments, replacing any already existing environment with the same name
            foreach (var devEnvironment in envs)
            {
                // Removing by name before adding makes a development environment replace a
                // downloaded one. The replacement ends up at the end of the list, and a later
                // entry in the file with a repeated name wins over an earlier one.
                mNasConfiguration.Environments.RemoveAll(e => e.Name == devEnvironment.Name);
                mNasConfiguration.Environments.Add(devEnvironment);
            }
        }

        // Load the QUAMERIO status data
        var quamerioStatus = JsonSerializer.Deserialize<QuamerioStatus>(
            await mDownloader.DownloadStringAsync(mNasConfiguration.QuamerioStatusUrl)) ??
            throw new ApplicationException("Deserialization of QUAMERIO status JSON data returned null.");

        // Set METAR URLs from QUAMERIO status
        mMetarUrls.AddRange(quamerioStatus.MetarUrls);
        // The status document was read with default options, so its JSON names must match the
        // property names exactly. An empty URL list is fatal here because GetMetarUrl picks from
        // it.
        if (mMetarUrls.Count == 0)
        {
            throw new ApplicationException("No METAR URLs found in QUAMERIO status data.");
        }
    }
    
    public void OverrideServerUrl(string url)
    {
        mConfigurationUrl = url.TrimEnd('/') + new Uri(NAS_CONFIGURATION_URL).AbsolutePath;
    }

    public string GetDataApiBaseUrl()
    {
        // Throws ArgumentNullException until Initialize has stored a configuration; the other
        // getters share this check.
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.DataApiBaseUrl;
    }

    public string GetMetarUrl()
    {
        // Picks one URL at random on each call; before Initialize the list is empty and the index
        // lookup throws.
        return mMetarUrls[Random.Shared.Next(mMetarUrls.Count)];
    }

    public string GetAliasesUrl(string artccId)
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.AliasesBaseUrl + "/" + artccId + ".txt";
    }

    public string GetVideoMapUrl(string artccId, string videoMapId)
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return $"{mNasConfiguration.VideoMapBaseUrl}/{artccId}/{videoMapId}.geojson";
    }

    public string GetTowerCabImageUrl(string artccId, string airportId, bool highRes)
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        // highRes selects "HighRes" or "LowRes", so airport "ABC" under ARTCC "ZXX" gives
        // ".../ZXX/ABC-HighRes.jpg".
        return $"{mNasConfiguration.TowerCabImagesBaseUrl}/{artccId}/{airportId}-{(highRes ? "High" : "Low")}Res.jpg";
    }

    public int GetAircraftSpecsSerial()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.AircraftSpecsSerial;
    }

    public string GetAircraftSpecsUrl()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.AircraftSpecsUrl;
    }

    public int GetAircraftCwtSerial()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.AircraftCwtSerial;
    }

    public string GetAircraftCwtUrl()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.AircraftCwtUrl;
    }

    public int GetNavDataSerial()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.NavDataSerial;
    }

    public string GetNavDataUrl()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        return mNasConfiguration.NavDataUrl;
    }

    public IEnumerable<NasEnvironment> GetEnvironments()
    {
        ArgumentNullException.ThrowIfNull(mNasConfiguration);
        // Returns the live list, including merged development environments, not a copy.
        return mNasConfiguration.Environments;
    }
}
