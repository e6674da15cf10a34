/*
 * Builds a CoordinationList from an id, a StarsList and a StarsCoordinationChannel.
 */
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public interface ICoordinationListFactory
{
    CoordinationList CreateCoordination(
        string id,
        StarsList list,
        StarsCoordinationChannel channel);
}
