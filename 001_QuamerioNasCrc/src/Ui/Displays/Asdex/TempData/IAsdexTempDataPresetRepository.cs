/*
 * Reads temp data presets keyed by int and lists the ids of active presets.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

public interface IAsdexTempDataPresetRepository
{
    public IEnumerable<AsdexTempDataPresetDto> GetAll();
    public AsdexTempDataPresetDto? GetById(int id);
    public IEnumerable<int> GetAllActivePresetsIds();
}
