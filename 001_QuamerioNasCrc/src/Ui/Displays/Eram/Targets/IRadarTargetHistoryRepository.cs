/*
 * Supplies all radar target history entries for reading; it declares no way to change them.
 */
using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Targets;

public interface IRadarTargetHistoryRepository
{
    IEnumerable<EramTargetHistoryEntryDto> GetAll();
}
