/*
 * Groups command types into categories through predicates, each a fixed membership test that
 * returns false for any type it does not list. A type can fall in more than one group: DbArea is
 * both a submenu and in ShowsDbAreas. A new command type is in no group until it is added here.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;

public static class SaabSaidCommandTypeExtensions
{
    /// <summary>
    /// Map repositioning, either direct or through Tools.
    /// </summary>
    public static bool IsMapRpos(this SaabSaidCommandType type)
    {
        return type is SaabSaidCommandType.MapReposition or SaabSaidCommandType.ToolsMapReposition;
    }

    /// <summary>
    /// Repositioning of the preview and coast lists, including their multi and Tools variants.
    /// </summary>
    public static bool IsListRpos(this SaabSaidCommandType type)
    {
        return type is
            SaabSaidCommandType.PreviewReposition or
            SaabSaidCommandType.MultiPreviewReposition or
            SaabSaidCommandType.CoastReposition or
            SaabSaidCommandType.ToolsCoastReposition or
            SaabSaidCommandType.MultiCoastReposition;
    }

    /// <summary>
    /// Types counted as submenus, including both temp-data menus and both Db menus.
    /// </summary>
    public static bool IsSubmenu(this SaabSaidCommandType type)
    {
        return type is
            SaabSaidCommandType.Prefs or
            SaabSaidCommandType.Brightness or
            SaabSaidCommandType.CharSize or
            SaabSaidCommandType.Tools or
            SaabSaidCommandType.TempData or
            SaabSaidCommandType.TempDataClosedRunway or
            SaabSaidCommandType.StoredGlobalTempData or
            SaabSaidCommandType.DbArea or
            SaabSaidCommandType.DbEdit;
    }

    /// <summary>
    /// The DbArea menu plus each define, modify and delete step listed, including the traits,
    /// char-size, brightness and leader sub-steps of define and modify.
    /// </summary>
    public static bool ShowsDbAreas(this SaabSaidCommandType type)
    {
        return type is
            SaabSaidCommandType.DbArea or
            SaabSaidCommandType.DefineTraitArea or
            SaabSaidCommandType.DefineTraitAreaTraits or
            SaabSaidCommandType.DefineTraitAreaDbCharSize or
            SaabSaidCommandType.DefineTraitAreaDbBrightness or
            SaabSaidCommandType.DefineTraitAreaLeaderLength or
            SaabSaidCommandType.DefineTraitAreaLeaderDirection or
            SaabSaidCommandType.DefineOffArea or
            SaabSaidCommandType.ModifyTraitArea or
            SaabSaidCommandType.ModifyTraitAreaTraits or
            SaabSaidCommandType.ModifyTraitAreaDbCharSize or
            SaabSaidCommandType.ModifyTraitAreaDbBrightness or
            SaabSaidCommandType.ModifyTraitAreaLeaderLength or
            SaabSaidCommandType.ModifyTraitAreaLeaderDirection or
            SaabSaidCommandType.DeleteAllDbAreas or
            SaabSaidCommandType.DeleteOneDbArea;
    }

    /// <summary>
    /// The hide, delete-global and save-preset temp-data commands.
    /// </summary>
    public static bool SelectsTempData(this SaabSaidCommandType type)
    {
        return type is
            SaabSaidCommandType.HideTempData or
            SaabSaidCommandType.DeleteGlobalTempData or
            SaabSaidCommandType.SaveTempDataPreset;
    }
}
