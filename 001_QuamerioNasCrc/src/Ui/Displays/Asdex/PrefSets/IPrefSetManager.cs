/*
 * Works on pref sets by string id with no facility argument, unlike IPrefSetRepository; it also
 * sets and validates a pin.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

using System.Collections.Generic;

public interface IPrefSetManager
{
    public string? GetTitle(string id);
    public void Delete(string id);
    public bool DoesPrefSetExist(string id);
    public string GetNextAvailableId();
    public List<PrefSet> LoadAll();
    public void LoadById(string id);
    public bool PinIsValid(string pin);
    public void SaveCurrentAs(string id, string title);
    public void SetPin(string pin);
}
