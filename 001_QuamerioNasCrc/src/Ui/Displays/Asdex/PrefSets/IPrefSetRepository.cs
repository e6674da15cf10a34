/*
 * Stores pref sets per facility id, plus a pin per facility and operating initials. Single lookups
 * return nullable values.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

using System.Collections.Generic;

public interface IPrefSetRepository
{
    public List<PrefSet> LoadAll(string facilityId);
    public PrefSet? LoadById(string facilityId, string id);
    public void Save(string facilityId, PrefSet prefSet);
    public void Delete(string facilityId, string id);
    public string? LoadPin(string facilityId, string operatingInitials);
    public void SavePin(string facilityId, string operatingInitials, string pin);
}
