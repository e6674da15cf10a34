/*
 * Sorts command types into groups with pattern matches; each predicate is true only for the types
 * it lists and false for all others. The groups overlap: DbArea is both a submenu and a command
 * that shows DB areas. Adding a new command type leaves it outside every group until it is listed
 * here.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;

public static class AsdexCommandTypeExtensions
{
    /// <summary>
    /// The map repositioning commands, including the Tools variant.
    /// </summary>
    public static bool IsMapRpos(this AsdexCommandType type)
    {
        return type is AsdexCommandType.MapReposition or AsdexCommandType.ToolsMapReposition;
    }

    /// <summary>
    /// The list repositioning commands, covering the preview, coast and alert lists along with
    /// their Multi variants and the Tools coast variant.
    /// </summary>
    public static bool IsListRpos(this AsdexCommandType type)
    {
        return type is AsdexCommandType.PreviewReposition
            or AsdexCommandType.MultiPreviewReposition
            or AsdexCommandType.CoastReposition
            or AsdexCommandType.ToolsCoastReposition
            or AsdexCommandType.MultiCoastReposition
            or AsdexCommandType.AlertReposition
            or AsdexCommandType.MultiAlertReposition;
    }

    /// <summary>
    /// Commands that open a submenu rather than act at once.
    /// </summary>
    public static bool IsSubmenu(this AsdexCommandType type)
    {
        return type is AsdexCommandType.Prefs
            or AsdexCommandType.Brightness
            or AsdexCommandType.CharSize
            or AsdexCommandType.SafetyLogic
            or AsdexCommandType.ClosedRunway
            or AsdexCommandType.RunwayConfig
            or AsdexCommandType.TowerConfig
            or AsdexCommandType.ArrivalAlerts
            or AsdexCommandType.Tools
            or AsdexCommandType.TempData
            or AsdexCommandType.TempDataClosedRunway
            or AsdexCommandType.StoredGlobalTempData
            or AsdexCommandType.DbArea
            or AsdexCommandType.DbEdit;
    }

    /// <summary>
    /// Commands during which DB trait and off areas are shown, covering the define, modify and
    /// delete steps and their trait, size, brightness and leader steps.
    /// </summary>
    public static bool ShowsDbAreas(this AsdexCommandType type)
    {
        return type is AsdexCommandType.DbArea
            or AsdexCommandType.DefineTraitArea
            or AsdexCommandType.DefineTraitAreaTraits
            or AsdexCommandType.DefineTraitAreaDbCharSize
            or AsdexCommandType.DefineTraitAreaDbBrightness
            or AsdexCommandType.DefineTraitAreaLeaderLength
            or AsdexCommandType.DefineTraitAreaLeaderDirection
            or AsdexCommandType.DefineOffArea
            or AsdexCommandType.ModifyTraitArea
            or AsdexCommandType.ModifyTraitAreaTraits
            or AsdexCommandType.ModifyTraitAreaDbCharSize
            or AsdexCommandType.ModifyTraitAreaDbBrightness
            or AsdexCommandType.ModifyTraitAreaLeaderLength
            or AsdexCommandType.ModifyTraitAreaLeaderDirection
            or AsdexCommandType.DeleteAllDbAreas
            or AsdexCommandType.DeleteOneDbArea;
    }

    /// <summary>
    /// Commands that work on a chosen temporary data item: hide, delete global, and save as preset.
    /// </summary>
    public static bool SelectsTempData(this AsdexCommandType type)
    {
        return type is AsdexCommandType.HideTempData
            or AsdexCommandType.DeleteGlobalTempData
            or AsdexCommandType.SaveTempDataPreset;
    }
}
