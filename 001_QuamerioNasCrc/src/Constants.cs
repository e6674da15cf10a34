/*
 * Compile-time constants: the client name and the transition altitude value 18,000.
 */
namespace Quamerio.Nas.Crc;

public static class Constants
{
    public const string CLIENT_NAME = "CRC";
    public const int TRANSITION_ALTITUDE = 18_000;
}
