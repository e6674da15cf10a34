/*
 * Creates the Stars system list objects, one method per list type. A coordination list wraps an
 * existing CoordinationList, and a tower list takes an int index.
 */
using Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

public interface ISystemListFactory
{
    SystemListCoastSuspend CreateCoastSuspend();
    SystemListCoordination CreateCoordination(CoordinationList list);
    SystemListCrda CreateCrda();
    SystemListLaCaMci CreateLaCaMci();
    SystemListSignOn CreateSignOn();
    SystemListTab CreateTab();
    SystemListTower CreateTower(int index);
    SystemListVfr CreateVfr();
    SystemListVideoMaps CreateVideoMaps();
}
