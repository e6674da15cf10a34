/*
 * Populates itself from a Facility argument and retrieves a Tcp by string ID.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public interface IGlobalTcpRepository
{
    void Populate(Facility artccFacility);
    Tcp Get(string tcpId);
}
