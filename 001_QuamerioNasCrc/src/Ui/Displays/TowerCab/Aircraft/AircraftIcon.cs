/*
 * Enumerates nine aircraft icon kinds; GeneralAviation is the default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public enum AircraftIcon
{
    GeneralAviation,
    Airliner,
    TailJets,
    LightTwin,
    LargeTwin,
    Heavy,
    HeavyFourEngines,
    Fighter,
    Helicopter,
}
