/*
 * Declares an Initialize call and the opening of a profile identified by a string ID.
 */
namespace Quamerio.Nas.Crc.Io;

public interface IIpcManager
{
    void Initialize();
    void OpenProfile(string profileId);
}
