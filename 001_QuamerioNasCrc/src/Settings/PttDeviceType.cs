/*
 * Device types for the Ptt setting: none, keyboard or joystick.
 */
namespace Quamerio.Nas.Crc.Settings;

public enum PttDeviceType
{
    None,
    Keyboard,
    Joystick,
}
