/*
 * Reads a JSON array of aircraft spec records from a file into an in-memory map keyed by type
 * code. Initialize must run before Get, which returns null for an unknown code.
 */
using System.Text.Json;
using Quamerio.Nas.Data.AircraftSpecs;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Manages and provides access to aircraft spec data.
/// </summary>
public class AircraftSpecRepository : IAircraftSpecRepository
{
    private readonly Dictionary<string, AircraftSpec> mAircraftSpecs = new();

    public async Task Initialize(string dataFilePath)
    {
        var json       = await File.ReadAllTextAsync(dataFilePath);
        // No serializer options are passed, so JSON property names are matched to the C# names by
        // the library's default, case-sensitive rules.
        var aircraftSpecs = JsonSerializer.Deserialize<List<AircraftSpec>>(json) ??
            throw new ApplicationException($"Deserialization of JSON data from {dataFilePath} returned null.");

        mAircraftSpecs.Clear();
        foreach (var spec in aircraftSpecs)
        {
            if (!mAircraftSpecs.ContainsKey(spec.TypeCode))
            {
                mAircraftSpecs.Add(spec.TypeCode, spec);
            }
        }
    }

    public AircraftSpec? Get(string typeCode)
    {
        return mAircraftSpecs.GetValueOrDefault(typeCode);
    }
}
