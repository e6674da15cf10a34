/*
 * Manages the current PrefSet. A PrefSet is loaded by id, by index, by name or as the default, and
 * the current one can be saved, saved under a new name, stored, restored or deleted.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

public interface IPrefSetManager
{
    List<PrefSet> LoadAll();

    void LoadById(
        string id);

    void LoadByIndex(
        int index);

    void LoadByName(
        string name);

    void LoadDefault();

    void SaveCurrent();

    void SaveCurrentAs(
        string newName);

    void StoreCurrent();

    void RestoreLast();

    void DeleteCurrent();

    bool PrefSetExistsByName(
        string name);
}
