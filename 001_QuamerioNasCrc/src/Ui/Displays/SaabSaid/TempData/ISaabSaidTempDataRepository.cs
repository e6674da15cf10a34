/*
 * Holds temp data objects: areas and text separately or together, lookup by string id, adding from
 * a DTO and deleting by id. GetAllVisible needs the preset repository passed in.
 */
using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public interface ISaabSaidTempDataRepository
{
    IEnumerable<ITempDataObject> GetAll();
    IEnumerable<ITempDataObject> GetAllVisible(ISaabSaidTempDataPresetRepository presetRepository);
    ITempDataObject GetById(string id);
    IEnumerable<TempArea> GetAllAreas();
    IEnumerable<TempText> GetAllText();
    void AddTempData(SaabSaidTempDataDto dto);
    void DeleteTempData(string tempDataId);
}
