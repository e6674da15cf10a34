/*
 * Async initialization from a data file path, and synchronous AircraftCwt lookup by type code.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Data.AircraftSpecs;

namespace Quamerio.Nas.Crc.NasData;

public interface IAircraftCwtRepository
{
    Task Initialize(string dataFilePath);
    AircraftCwt Get(string typeCode);
}
