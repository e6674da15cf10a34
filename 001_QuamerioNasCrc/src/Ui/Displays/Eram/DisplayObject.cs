/*
 * Lists the ERAM display elements, from MoveFrame to Background. The 30 members take the values 0
 * to 29 in declared order, so inserting or reordering a member shifts the integer value of every
 * later one.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public enum DisplayObject
{
    MoveFrame,
    BannerMessage,
    ToolbarControlMenu,
    AltitudeLimitsMenu,
    McaView,
    ResponseAreaView,
    RaisedMasterToolbar,
    OpaqueBeaconCodeView,
    OpaqueAltimeterSettingsView,
    OpaqueWeatherStationReportView,
    OpaqueChecklistView,
    FdbCdbDataWithUserEmphasis,
    PairedEldbDataWithUserEmphasis,
    PairedLdbDataWithUserEmphasis,
    Targets,
    FdbCdbData,
    PairedEldbData,
    PairedLdbData,
    UnpairedLdbData,
    TargetHistories,
    RouteDisplay,
    Halos3Nm,
    Halos5Nm,
    SemiTransparentTimeView,
    TearOffButtons,
    LoweredMasterToolbar,
    StrobeLines,
    MapData,
    NexradWeather,
    Background,
}
