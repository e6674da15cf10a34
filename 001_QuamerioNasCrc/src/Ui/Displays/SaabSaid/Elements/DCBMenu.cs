/*
 * Sixteen DCB menus, with Main first as default 0 and Off as the last member.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public enum DcbMenu
{
    Main,
    Pref,
    Brightness,
    CharSize,
    Tools,
    TempData,
    StoredGlobalTempData,
    DbEdit,
    DbArea,
    DefineTraitArea,
    ModifyTraitArea,
    SafetyLogic,
    ClosedRunway,
    RunwayConfig,
    TowerConfig,
    Off
}
