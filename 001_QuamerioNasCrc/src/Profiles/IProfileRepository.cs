/*
 * Persists profiles and their per-session details. Writes that address a profile by id are
 * asynchronous, as are LoadAll, Copy and Import; Save, Delete and Export take a Profile and return
 * nothing.
 */
namespace Quamerio.Nas.Crc.Profiles;

using System.Collections.Generic;
using System.Threading.Tasks;
using Quamerio.Nas.Common;

public interface IProfileRepository
{
    public void Save(Profile profile);
    public Task Rename(string profileId, string newName);
    public Task SaveLastUsedAt(string profileId);
    public Task SaveSessionParameters(string profileId, string environmentName, string positionId, PositionRole role, NetworkRating rating);
    public Task<List<Profile>> LoadAll();
    public Task<Profile> Copy(Profile profile);
    public void Delete(Profile profile);

    // Import and export
    public Task<Profile> Import(string path);
    /// <summary>
    /// Synchronous, unlike Import, which is awaited and yields the loaded Profile.
    /// </summary>
    public void Export(Profile profile, string path);
}
