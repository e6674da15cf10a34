/*
 * Persists PrefSet records. Lookups and existence checks take both an artcc id and a facility id,
 * while Save and Delete take only the facility id. Single lookups return a nullable PrefSet, so
 * callers must handle null. EnsureLatestVersion takes the PrefSet and reports through its out bool
 * wasUpdated.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

public interface IPrefSetRepository
{
    List<PrefSet> LoadAll(
        string artccId,
        string facilityId);

    PrefSet? LoadById(
        string artccId,
        string facilityId,
        string id);

    PrefSet? LoadByIndex(
        string artccId,
        string facilityId,
        int index);

    PrefSet? LoadByName(
        string artccId,
        string facilityId,
        string name);

    void Save(
        string facilityId,
        PrefSet prefSet);

    void Delete(
        string facilityId,
        string id);

    void EnsureLatestVersion(
        PrefSet prefSet,
        out bool wasUpdated,
        string artccId,
        string facilityId);

    bool PrefSetExistsByName(
        string artccId,
        string facilityId,
        string name);
}
