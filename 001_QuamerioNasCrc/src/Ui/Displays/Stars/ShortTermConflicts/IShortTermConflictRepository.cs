/*
 * Stores ShortTermConflict objects by string id: get, list, add, delete and clear.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

public interface IShortTermConflictRepository
{
    ShortTermConflict Get(string id);
    IReadOnlyCollection<ShortTermConflict> GetAll();
    void Add(ShortTermConflict conflict);
    void Delete(string id);
    void Clear();
}
