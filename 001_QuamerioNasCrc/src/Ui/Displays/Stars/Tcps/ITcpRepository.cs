/*
 * Builds Tcp objects from a Facility and looks them up by tcp string, unique id or SectorSpec, or
 * lists all of them.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Tcps;

public interface ITcpRepository
{
    void BuildTcps(
        Facility facility);

    Tcp GetByTcpString(
        string tcpString);

    Tcp GetByUniqueId(
        string tcpId);

    Tcp GetBySectorSpec(
        SectorSpec sectorSpec);

    IReadOnlyCollection<Tcp> GetAllTcps();
}
