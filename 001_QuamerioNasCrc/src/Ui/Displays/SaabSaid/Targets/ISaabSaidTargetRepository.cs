/*
 * Read access to SaabSaid targets, either all of them or one by aircraft id.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

public interface ISaabSaidTargetRepository
{
    IEnumerable<SaabSaidTarget> GetAll();
    SaabSaidTarget GetByAircraftId(string aircraftId);
}
