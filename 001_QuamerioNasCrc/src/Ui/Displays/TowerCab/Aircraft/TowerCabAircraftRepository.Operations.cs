/*
 * Picks the display icon for an aircraft type and removes aircraft on deletion; the icon comes
 * from spec rules first, then from fixed type-code lists.
 */
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.AircraftSpecs;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public partial class TowerCabAircraftRepository
{
    private static readonly string[] FIGHTER_JETS =
    [
        "F5", "F15", "F16", "F16X", "F18", "F18H", "F18S", "F22", "F35", "HAR"
    ];

    /// <summary>
    /// Rules run in order and the first match wins, e.g. a single-engine turboprop gets
    /// GeneralAviation before any twin check, and a heavy with EngineCount "4" gets
    /// HeavyFourEngines; with no spec or no matching rule, the tail-jet and fighter lists decide,
    /// else Airliner.
    /// </summary>
    private AircraftIcon GetAircraftIcon(string typeCode)
    {
        var spec = mAircraftSpecRepository.Get(typeCode);

        if (spec is not null)
        {
            if (spec.AircraftDescription == "Helicopter")
                return AircraftIcon.Helicopter;

            if (spec.EngineType != "Jet" && spec.EngineCount == "1")
                return AircraftIcon.GeneralAviation;

            if (spec.EngineType == "Piston" && spec.EngineCount == "2")
                return AircraftIcon.LightTwin;

            if (spec.EngineType == "Turboprop/Turboshaft" && spec.EngineCount == "2")
                return AircraftIcon.LargeTwin;

            if (spec.WakeTurbulenceCategory == "H" || spec.WakeTurbulenceCategory == "J")
            {
                if (int.Parse(spec.EngineCount) >= 4)
                    return AircraftIcon.HeavyFourEngines;

                return AircraftIcon.Heavy;
            }
        }

        if (TAIL_MOUNTED_JETS.Contains(typeCode))
            return AircraftIcon.TailJets;

        if (FIGHTER_JETS.Contains(typeCode))
            return AircraftIcon.Fighter;

        return AircraftIcon.Airliner;
    }

    /// <summary>
    /// Serves as the subscription's delete callback; an unknown id leaves the table unchanged.
    /// </summary>
    private void DeleteAircraft(string aircraftId)
    {
        mAircraft.Remove(aircraftId);
    }
}
