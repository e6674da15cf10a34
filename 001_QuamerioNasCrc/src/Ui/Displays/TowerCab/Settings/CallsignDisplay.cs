/*
 * Enumerates three callsign display modes: full, airline code, or none.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

public enum CallsignDisplay
{
    Full,
    AirlineCode,
    None,
}
