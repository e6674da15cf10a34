/*
 * Maps an airport identifier to the facility's configured single display character. It looks the
 * airport up in nav data and matches configured entries against either its FAA or ICAO id. Every
 * answer, including a miss or an unknown airport, is cached under the identifier as requested, so
 * repeat lookups of that same string skip the repository.
 */
using System.Collections.Generic;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks;

public class AirportSingleCharProvider : IAirportSingleCharProvider
{
    private readonly List<AirportSingleChar> mAirportSingleChars;
    private readonly INavDataRepository mNavDataRepository;
    private readonly Dictionary<string, char?> mCache;

    public AirportSingleCharProvider(EramDisplayContext displayContext, INavDataRepository navDataRepository)
    {
        mAirportSingleChars = displayContext.Facility.EramConfiguration.AirportSingleChars;
        mNavDataRepository = navDataRepository;
        mCache = [];
    }

    public char? GetAirportSingleChar(string airportId)
    {
        if (mCache.TryGetValue(airportId, out char? cachedChar))
        {
            return cachedChar;
        }

        var airport = mNavDataRepository.GetAirport(airportId);

        if (airport == null)
        {
            mCache[airportId] = null;
            return null;
        }

        // Find returns the first matching entry in configuration order. An airport with no
        // configured entry yields null, and that null is cached too.
        var result = mAirportSingleChars.Find(a => a.AirportId == airport.FaaId || a.AirportId == airport.IcaoId)?.AirportChar;
        mCache[airportId] = result;

        return result;
    }
}
