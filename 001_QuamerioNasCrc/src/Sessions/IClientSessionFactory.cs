/*
 * Creates a ClientSession for a given Profile.
 */
namespace Quamerio.Nas.Crc.Sessions;

using Quamerio.Nas.Crc.Profiles;

public interface IClientSessionFactory
{
    public ClientSession CreateClientSession(Profile profile);
}
