/*
 * Reads temp data presets, either all of them or one by int id, and lists the ids of active
 * presets.
 */
using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public interface ISaabSaidTempDataPresetRepository
{
    IEnumerable<SaabSaidTempDataPresetDto> GetAll();
    SaabSaidTempDataPresetDto GetById(int id);
    IEnumerable<int> GetAllActivePresetsIds();
}
