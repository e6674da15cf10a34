/*
 * Exposes one parameterless asynchronous Run method that returns no value.
 */
using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.NasData;

public interface IArtccUpdater
{
    Task Run();
}
