/*
 * Names the eight ERAM menu views; ResponseAreaView is the default, 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

public enum MenuType
{
    ResponseAreaView,
    TimeView,
    BeaconCodeView,
    McaView,
    ChecklistView,
    WeatherStationReportView,
    CrrView,
    AltimeterSettingsView
}
