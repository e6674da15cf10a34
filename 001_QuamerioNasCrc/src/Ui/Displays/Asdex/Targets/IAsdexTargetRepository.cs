/*
 * Reads Asdex targets, either all of them or one by aircraft id, which is nullable.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

using System.Collections.Generic;

public interface IAsdexTargetRepository
{
    public IEnumerable<AsdexTarget> GetAll();
    public AsdexTarget? GetByAircraftId(string aircraftId);
}
