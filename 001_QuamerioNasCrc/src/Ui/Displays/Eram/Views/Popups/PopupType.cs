/*
 * Five popup kinds, each naming something to delete.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;

public enum PopupType
{
    DeleteCrrFlightEntry,
    DeleteCrrGroup,
    DeleteAllFlightsInCrrGroup,
    DeleteAltimeterSetting,
    DeleteWeatherStationReport
}
