/*
 * Gives access to navigation data that Initialize loads from a file path: airports, fixes,
 * magnetic variation at a GeoPoint, and searches around a location.
 */
namespace Quamerio.Nas.Crc.NasData;

using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Navigation;

/// <summary>Provides access to the loaded NAV Data.</summary>
public interface INavDataRepository
{
    public Task Initialize(string navDataFilePath);
    public double GetMagneticVariation(GeoPoint loc);

    /// <summary>
    /// The result is nullable, so callers must handle an id that matches no airport.
    /// </summary>
    public Airport? GetAirport(string id);
    public GeoPoint LocateAirportOrClosestMatchingFix(string id, GeoPoint loc);
    public GeoPoint LocateClosestMatchingFixOrAirport(string id, GeoPoint loc);
    public Fix? GetClosestMatchingFix(string id, GeoPoint loc);
    public List<Airport> GetAirportsWithinRange(GeoPoint loc, double range);
}
