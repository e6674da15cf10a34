/*
 * Lists tower cab aircraft, either all of them or those selected by GetAllBelow with an int
 * altitudeAgl; Get may return null.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;

public interface ITowerCabAircraftRepository
{
    IEnumerable<TowerCabAircraft> GetAll();

    IEnumerable<TowerCabAircraft> GetAllBelow(int altitudeAgl);

    TowerCabAircraft? Get(string aircraftId);
}
