/*
 * Contract for requesting and monitoring METARs by station and for reading the altimeter, winds or
 * the parsed report.
 */
namespace Quamerio.Nas.Crc.Weather;

public interface IMetarRepository
{
    Task<string> RequestMetar(string station);

    Task MonitorMetar(string station);

    Task MonitorMetars(List<string> stations);

    string GetAltimeter(string station, bool addDecimal);

    Quamerio.Nas.Common.Metar? GetMetar(string station);

    string GetWinds(string station);
}
