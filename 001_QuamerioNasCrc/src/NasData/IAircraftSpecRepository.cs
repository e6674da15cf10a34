/*
 * Async initialization from a data file path, and synchronous AircraftSpec lookup by type code.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Data.AircraftSpecs;

namespace Quamerio.Nas.Crc.NasData;

public interface IAircraftSpecRepository
{
    Task Initialize(string dataFilePath);
    AircraftSpec Get(string typeCode);
}
