/*
 * Supplies NAS configuration: async Initialize, an override of the server URL, URL getters for
 * data, METAR, aliases, video maps and tower cab images, and a list of environments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.NasData;

public interface INasConfigurationProvider
{
    Task Initialize();

    /// <summary>
    /// Loads the configuration from another server, keeping the configuration's path.
    /// </summary>
    void OverrideServerUrl(string url);

    // URLs

    string GetDataApiBaseUrl();
    string GetMetarUrl();
    string GetAliasesUrl(string artccId);
    string GetVideoMapUrl(string artccId, string videoMapId);
    string GetTowerCabImageUrl(string artccId, string airportId, bool highRes);
    /// <summary>
    /// Aircraft specs, aircraft CWT and nav data each expose an integer serial alongside their
    /// download URL.
    /// </summary>
    int GetAircraftSpecsSerial();
    string GetAircraftSpecsUrl();
    int GetAircraftCwtSerial();
    string GetAircraftCwtUrl();
    int GetNavDataSerial();
    string GetNavDataUrl();

    // extra data

    IEnumerable<NasEnvironment> GetEnvironments();
}
