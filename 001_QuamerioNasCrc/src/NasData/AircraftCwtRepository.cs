/*
 * Reads a JSON array of aircraft wake turbulence category records from a file and holds them in
 * memory, keyed by type code. Initialize must complete before Get finds anything, and each call to
 * Initialize replaces the whole map.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Quamerio.Nas.Data.AircraftSpecs;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Manages and provides access to aircraft wake turbulence category (CWT) data.
/// </summary>
public class AircraftCwtRepository : IAircraftCwtRepository
{
    private readonly JsonSerializerOptions            mSerializerOptions;
    private readonly Dictionary<string, AircraftCwt> mAircraftCwts = new();

    public AircraftCwtRepository()
    {
        mSerializerOptions = new()
        {
            IgnoreReadOnlyProperties = true,
            PropertyNamingPolicy     = JsonNamingPolicy.CamelCase,
            Converters = { new JsonStringEnumConverter() }
        };
    }

    public async Task Initialize(string dataFilePath)
    {
        var json       = await File.ReadAllTextAsync(dataFilePath);
        // A file holding the JSON literal null yields null here, and that becomes an exception
        // instead of an empty map.
        var aircraftCwts = JsonSerializer.Deserialize<List<AircraftCwt>>(json, mSerializerOptions) ??
            throw new ApplicationException($"Deserialization of JSON data from {dataFilePath} returned null.");

        mAircraftCwts.Clear();
        foreach (var cwt in aircraftCwts)
        {
            // If the file repeats a type code, the first record is kept, because Add on its own
            // would throw on the duplicate.
            if (!mAircraftCwts.ContainsKey(cwt.TypeCode))
            {
                mAircraftCwts.Add(cwt.TypeCode, cwt);
            }
        }
    }

    public AircraftCwt? Get(string typeCode)
    {
        return mAircraftCwts.GetValueOrDefault(typeCode);
    }
}
