/*
 * Supplies ClientSpoke instances through one parameterless creation method.
 */
namespace Quamerio.Nas.Crc.Networking;

public interface IClientSpokeFactory
{
    public ClientSpoke CreateClientSpoke();
}
