/*
 * Decides which DCB functions get large buttons; DcbButton reads it once, when it is constructed,
 * to set IsLarge.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public static class DcbFunctionExtensions
{
    public static bool IsLarge(this DcbFunction function)
    {
        // Large is an explicit allow-list: Range, both preference pages, OpInits, Tools and the
        // temp-data actions, the brightness and character-size settings listed, RangeRingsScale,
        // the Db options and area actions, Vacant and Done. Any other value falls to the default
        // arm and counts as regular size, including enum members added later, until they are
        // listed here.
        return function switch
        {
            DcbFunction.Range or
            DcbFunction.PrefsPage1 or
            DcbFunction.PrefsPage2 or
            DcbFunction.OpInits or
            DcbFunction.Tools or
            DcbFunction.StoredGlobalTempData or
            DcbFunction.DefineClosedArea or
            DcbFunction.DefineRestrictedArea or
            DcbFunction.DefineTempText or
            DcbFunction.ShowHiddenTempData or
            DcbFunction.HideTempData or
            DcbFunction.DeleteGlobalTempData or
            DcbFunction.Vacant or
            DcbFunction.HoldBarsBrightness or
            DcbFunction.MovementAreasBrightness or
            DcbFunction.BackgroundBrightness or
            DcbFunction.TrackBrightness or
            DcbFunction.DataBlocksBrightness or
            DcbFunction.ListsBrightness or
            DcbFunction.TempMapAreasBrightness or
            DcbFunction.TempMapTextBrightness or
            DcbFunction.DcbBrightness or
            DcbFunction.DataBlockCharSize or
            DcbFunction.DcbCharSize or
            DcbFunction.CoastSuspendCharSize or
            DcbFunction.TempDataCharSize or
            DcbFunction.PreviewAreaCharSize or
            DcbFunction.RangeRingsScale or
            DcbFunction.CursorHomeOnOff or
            DcbFunction.LabelDeconflict or
            DcbFunction.DbFullPart or
            DcbFunction.DbScratchpadOnOff or
            DcbFunction.DefineDbTraitArea or
            DcbFunction.DefineDbOffArea or
            DcbFunction.ModifyDbTraitArea or
            DcbFunction.DeleteAllDbAreas or
            DcbFunction.DeleteOneDbArea or
            DcbFunction.DbAreaVectorOnOff or
            DcbFunction.DbAreaLeaderLength or
            DcbFunction.DbAreaLeaderDirection or
            DcbFunction.Done => true,
            _ => false
        };
    }
}
