/*
 * Exposes all Asdex hold bars as a sequence of AsdexHoldBarDto.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

public interface IAsdexHoldBarsRepository
{
    public IEnumerable<AsdexHoldBarDto> GetAll();
}
