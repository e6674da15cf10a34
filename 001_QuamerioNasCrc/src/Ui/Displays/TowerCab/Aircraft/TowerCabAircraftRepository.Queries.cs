/*
 * Read-only lookups over the aircraft table; GetAllBelow filters lazily on AGL altitude strictly
 * under the limit, and Get returns null for unknown ids.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public partial class TowerCabAircraftRepository
{
    public IEnumerable<TowerCabAircraft> GetAll() => mAircraft.Values;

    public IEnumerable<TowerCabAircraft> GetAllBelow(int altitudeAgl) => mAircraft.Values.Where(a => a.AltitudeAgl < altitudeAgl);

    public TowerCabAircraft? Get(string aircraftId)
    {
        return mAircraft.GetValueOrDefault(aircraftId);
    }
}
