/*
 * Holds Asdex temp data objects, added from an AsdexTempDataDto and deleted by string id.
 * GetAllVisible takes the preset repository, so visibility can depend on preset state.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

using System.Collections.Generic;
using Quamerio.Nas.Messaging.Entities;

public interface IAsdexTempDataRepository
{
    public IEnumerable<ITempDataObject> GetAll();
    public IEnumerable<ITempDataObject> GetAllVisible(IAsdexTempDataPresetRepository presetRepository);
    public ITempDataObject? GetById(string id);
    public IEnumerable<TempArea> GetAllAreas();
    public IEnumerable<TempText> GetAllText();
    public void AddTempData(AsdexTempDataDto dto);
    public void DeleteTempData(string tempDataId);
}
