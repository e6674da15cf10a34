/*
 * ARTCC data keyed by string ID: async Initialize, async or synchronous Load returning Artcc, Save
 * taking raw JSON, and Delete. Summary queries return all, installed and not-installed sets, along
 * with installed IDs, an installed check and a NAS ID lookup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.NasData;

public interface IArtccRepository
{
    Task Initialize();
    Task<Artcc> Load(string id);
    Artcc LoadSync(string id);
    Task Save(string id, string json);
    void Delete(string id);
    IReadOnlyCollection<ArtccSummary> GetAllArtccSummaries();
    List<ArtccSummary> GetInstalledArtccSummaries();
    List<ArtccSummary> GetNotInstalledArtccSummaries();
    List<string> GetInstalledArtccIds();
    ArtccSummary GetArtccSummary(string id);
    bool IsInstalled(string id);
    string GetNasId(string id);
}
