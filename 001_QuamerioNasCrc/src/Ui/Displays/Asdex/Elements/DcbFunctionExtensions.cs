/*
 * Decides for each DCB function whether its button is large. The listed functions return true, and
 * every other value, including Pref and TempDataPreset, falls to the default and returns false.
 * DcbButton reads this once in its constructor to set IsLarge, so a change to this list affects
 * only buttons built after it.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public static class DcbFunctionExtensions
{
    public static bool IsLarge(this DcbFunction function)
    {
        switch (function)
        {
            case DcbFunction.Range:
            case DcbFunction.PrefsPage1:
            case DcbFunction.PrefsPage2:
            case DcbFunction.OpInits:
            case DcbFunction.SafetyLogic:
            case DcbFunction.RunwayConfig:
            case DcbFunction.TowerConfig:
            case DcbFunction.ArrivalAlerts:
            case DcbFunction.TrackAlertInhibit:
            case DcbFunction.AllTracksEnableAlerts:
            case DcbFunction.AlertReposition:
            case DcbFunction.Volume:
            case DcbFunction.VolumeTest:
            case DcbFunction.Tools:
            case DcbFunction.ClosedRunway:
            case DcbFunction.StoredGlobalTempData:
            case DcbFunction.DefineClosedArea:
            case DcbFunction.DefineRestrictedArea:
            case DcbFunction.DefineTempText:
            case DcbFunction.ShowHiddenTempData:
            case DcbFunction.HideTempData:
            case DcbFunction.DeleteGlobalTempData:
            // Vacant is large, so the empty placeholder made by the two-argument DcbButton
            // constructor gets the large flag.
            case DcbFunction.Vacant:
            case DcbFunction.HoldBarsBrightness:
            case DcbFunction.MovementAreasBrightness:
            case DcbFunction.BackgroundBrightness:
            case DcbFunction.TrackBrightness:
            case DcbFunction.DataBlocksBrightness:
            case DcbFunction.ListsBrightness:
            case DcbFunction.TempMapAreasBrightness:
            case DcbFunction.TempMapTextBrightness:
            case DcbFunction.DcbBrightness:
            case DcbFunction.DataBlockCharSize:
            case DcbFunction.DcbCharSize:
            case DcbFunction.CoastSuspendCharSize:
            case DcbFunction.TempDataCharSize:
            case DcbFunction.PreviewAreaCharSize:
            case DcbFunction.CursorHomeOnOff:
            case DcbFunction.DbFullPart:
            case DcbFunction.DbScratchpadOnOff:
            case DcbFunction.DefineDbTraitArea:
            case DcbFunction.DefineDbOffArea:
            case DcbFunction.ModifyDbTraitArea:
            case DcbFunction.DeleteAllDbAreas:
            case DcbFunction.DeleteOneDbArea:
            case DcbFunction.DbAreaVectorOnOff:
            case DcbFunction.DbAreaLeaderLength:
            case DcbFunction.DbAreaLeaderDirection:
            // Every case above falls through to this single return.
            case DcbFunction.Done:
                return true;
            default:
                // Any function not named above, including values added to the enum later, is
                // treated as not large.
                return false;
        }
    }
}
