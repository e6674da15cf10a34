/*
 * Pref set operations by id, plus PIN checking and setting; LoadAll returns the sets, while
 * LoadById returns nothing.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;

public interface IPrefSetManager
{
    string GetTitle(string id);
    void Delete(string id);
    bool DoesPrefSetExist(string id);
    string GetNextAvailableId();
    List<PrefSet> LoadAll();
    void LoadById(string id);
    bool PinIsValid(string pin);
    void SaveCurrentAs(string id, string title);
    void SetPin(string pin);
}
