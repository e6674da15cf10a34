/*
 * Answers navigation lookups against a loaded navigation data set: airports by identifier, fixes
 * nearest a reference point, airports within a distance, and magnetic variation at a location.
 * Initialize must run first; it swaps in the loaded set and rebuilds the airport index that
 * GetAirport and both locate methods read. Fix lookups scan every fix on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Geo;
using Geo.Geomagnetism;
using Serilog;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Navigation;

namespace Quamerio.Nas.Crc.NasData;

public class NavDataRepository : INavDataRepository
{
  /// <summary>
  /// Airports are indexed under both FAA and ICAO identifiers, so either resolves; clearing first
  /// drops identifiers from an earlier load, and a later airport sharing an identifier overwrites
  /// an earlier one.
  /// </summary>
  public async Task Initialize(string navDataFilePath)
  {
    var navDataSet = await NavDataSet.Load(navDataFilePath).ConfigureAwait(false);
    mNavDataSet = navDataSet;

    mAirportCache.Clear();
    foreach (var airport in mNavDataSet.Airports) {
      if (!string.IsNullOrEmpty(airport.FaaId)) {
        mAirportCache[airport.FaaId] = airport;
      }

      if (!string.IsNullOrEmpty(airport.IcaoId)) {
        mAirportCache[airport.IcaoId] = airport;
      }
    }
  }

  /// <summary>
  /// Uses the model valid now, or else the latest-ending model evaluated one day before its end.
  /// The declination is negated, so 4.0 yields -4.0, and 0.0 comes back on a null result or any
  /// exception, including Last throwing on an empty model list.
  /// </summary>
  public double GetMagneticVariation(GeoPoint loc)
  {
    try {
      var mvDate = DateTime.UtcNow;
      var mvModel = mGeomagnetismCalculator.Models.FirstOrDefault(m => m.ValidFrom <= mvDate && m.ValidTo >= mvDate);
      if (mvModel is null) {
        mvModel = mGeomagnetismCalculator.Models.OrderBy(m => m.ValidTo).Last();
        mvDate = mvModel.ValidTo.AddDays(-1);
      }

      var mv = mGeomagnetismCalculator.TryCalculate(new Coordinate(loc.Lat, loc.Lon), mvDate);
      if (mv is null) {
        Log.Warning("Magnetic variation lookup returned null for {Location} using date {Date}", loc, mvDate);
        return 0.0;
      }

      return mv.Declination * -1;
    }
    catch (Exception ex) {
      Log.Warning(ex, "Error looking up magnetic variation for {Location}", loc);
      return 0.0;
    }
  }

  public Airport? GetAirport(string id)
  {
    // Blank ids short-circuit; otherwise lookup is case-sensitive against the stored FAA or ICAO
    // spelling.
    if (string.IsNullOrWhiteSpace(id)) {
      return null;
    }

    return mAirportCache.GetValueOrDefault(id);
  }

  /// <summary>
  /// An airport match takes precedence over any fix with the same id.
  /// </summary>
  public GeoPoint? LocateAirportOrClosestMatchingFix(string id, GeoPoint loc)
  {
    var apt = GetAirport(id);
    if (apt is not null) {
      return apt.Location;
    }

    var fix = mNavDataSet.Fixes
      .Where(f => f.Id == id)
      .OrderBy(f => f.Location, new GreatCircleDistanceComparer(loc))
      .FirstOrDefault();

    return fix?.Location;
  }

  /// <summary>
  /// A fix with this id wins over an airport with the same id.
  /// </summary>
  public GeoPoint? LocateClosestMatchingFixOrAirport(string id, GeoPoint loc)
  {
    var fix = GetClosestMatchingFix(id, loc);
    if (fix is not null) {
      return fix.Location;
    }

    var apt = GetAirport(id);
    return apt?.Location;
  }

  /// <summary>
  /// Several fixes may share an id; the nearest to loc wins, null if none match.
  /// </summary>
  public Fix? GetClosestMatchingFix(string id, GeoPoint loc)
  {
    return mNavDataSet.Fixes
      .Where(f => f.Id == id)
      .OrderBy(f => f.Location, new GreatCircleDistanceComparer(loc))
      .FirstOrDefault();
  }

  public List<Airport> GetAirportsWithinRange(GeoPoint loc, double range)
  {
    // The bound is inclusive, in whatever unit GreatCircleDistanceTo returns.
    return mNavDataSet.Airports
      .Where(a => a.Location.GreatCircleDistanceTo(loc) <= range)
      .ToList();
  }

  private NavDataSet mNavDataSet = new NavDataSet();
  private readonly Dictionary<string, Airport> mAirportCache = new Dictionary<string, Airport>();
  private readonly WmmGeomagnetismCalculator mGeomagnetismCalculator = new WmmGeomagnetismCalculator();
}
