/*
 * Storage for pref sets and PINs. Every call is scoped by facility id, and PINs are further keyed
 * by operating initials.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;

public interface IPrefSetRepository
{
    List<PrefSet> LoadAll(string facilityId);
    PrefSet LoadById(string facilityId, string id);
    void Save(string facilityId, PrefSet prefSet);
    void Delete(string facilityId, string id);
    string LoadPin(string facilityId, string operatingInitials);
    void SavePin(string facilityId, string operatingInitials, string pin);
}
