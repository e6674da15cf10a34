/*
 * Maps each DCB button key to fixed traits: a behavior type, a drawn shape, and flags for showing
 * zero as off, vertical centering, permanent disabling and permanent pushing. Each method is a
 * pure lookup on the key alone, so it keeps no state and its result never changes at runtime. The
 * BRITE range and the PREF slot range appear in more than one method. Relational patterns on an
 * enum compare underlying values, so any key whose value falls between a range's ends joins that
 * range.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public static class DcbButtonKeyExtensions
{
    /// <summary>
    /// Switch arms are tried top to bottom and the first match wins. Any key not named, such as
    /// MainMap1, MainPlaceCntr, AuxDcbTop or a MapsMap or SsaFilter key, falls to Toggle.
    /// </summary>
    public static DcbButtonType Behavior(this DcbButtonKey key)
    {
        return key switch
        {
            // Normal behaviors
            DcbButtonKey.Shift => DcbButtonType.Normal,
            DcbButtonKey.DoneLarge or DcbButtonKey.DoneSmall => DcbButtonType.Normal,
            DcbButtonKey.MainMaps or DcbButtonKey.MainBrite or DcbButtonKey.MainCharSize or DcbButtonKey.MainMode or DcbButtonKey.MainSite or DcbButtonKey.MainPref or
                DcbButtonKey.MainSsaFilter or DcbButtonKey.MainGiTextFilter => DcbButtonType.Normal,
            DcbButtonKey.AuxCursorHome or DcbButtonKey.AuxTpaAtpa or
                DcbButtonKey.MapsClrAll => DcbButtonType.Normal,
            >= DcbButtonKey.PrefSlot1 and <= DcbButtonKey.PrefSlot32 => DcbButtonType.Normal,
            DcbButtonKey.PrefDefault or DcbButtonKey.PrefFsstars or DcbButtonKey.PrefRestore or DcbButtonKey.PrefSave or DcbButtonKey.PrefSaveAs or
                DcbButtonKey.PrefDelete => DcbButtonType.Normal,

            // Weather behavior //
            DcbButtonKey.MainWx1 or DcbButtonKey.MainWx2 or DcbButtonKey.MainWx3 or DcbButtonKey.MainWx4 or DcbButtonKey.MainWx5 or DcbButtonKey.MainWx6 => DcbButtonType.Weather,

            // Spinner behaviors //
            DcbButtonKey.MainRrSpacing or DcbButtonKey.MainRange or DcbButtonKey.MainLdr or DcbButtonKey.MainLdrDir => DcbButtonType.Spinner,
            DcbButtonKey.AuxPtlLnth or DcbButtonKey.AuxHistoryLength or DcbButtonKey.AuxHistoryRate or DcbButtonKey.AuxCsrSpd => DcbButtonType.Spinner,
            DcbButtonKey.AuxVol => DcbButtonType.Spinner,
            >= DcbButtonKey.BriteDcb and <= DcbButtonKey.BriteWxc => DcbButtonType.Spinner,
            DcbButtonKey.CharSizeDataBlocks or DcbButtonKey.CharSizeLists or DcbButtonKey.CharSizeDcb or DcbButtonKey.CharSizeTools or
                DcbButtonKey.CharSizePos => DcbButtonType.Spinner,

            // Enable behavior //
            DcbButtonKey.AtpaMileage or DcbButtonKey.AtpaIntrailDistance or DcbButtonKey.AtpaAlertCones or DcbButtonKey.AtpaMonitorCones => DcbButtonType.Enable,

            // Toggle behaviors //
            _ => DcbButtonType.Toggle
        };
    }

    /// <summary>
    /// Shape is chosen apart from Behavior. MainRange is a Spinner drawn FullHeight, but MainLdr,
    /// AuxHistoryLength and the BRITE keys are Spinners drawn HalfHeight. The ATPA keys are Enable
    /// and FullHeight, and the six Wx keys get Weather in both lookups.
    /// </summary>
    public static DcbButtonShape Shape(this DcbButtonKey key)
    {
        return key switch
        {
            // Full height behaviors
            DcbButtonKey.MainRange or DcbButtonKey.MainRrSpacing or DcbButtonKey.MainMaps or DcbButtonKey.MainCharSize or DcbButtonKey.MainMode or DcbButtonKey.MainSite or
                DcbButtonKey.MainPref or DcbButtonKey.MainBrite =>
                DcbButtonShape.FullHeight,
            DcbButtonKey.AuxVol or DcbButtonKey.AuxCursorHome or DcbButtonKey.AuxMcp or DcbButtonKey.AuxCsrSpd or DcbButtonKey.AuxMapUncor or DcbButtonKey.AuxUncor or
                DcbButtonKey.AuxBeaconMode2 or DcbButtonKey.AuxRtqc or DcbButtonKey.AuxDwellOn or DcbButtonKey.AuxPtlLnth or DcbButtonKey.AuxTpaAtpa =>
                DcbButtonShape.FullHeight,
            DcbButtonKey.Shift or DcbButtonKey.DoneLarge or DcbButtonKey.CharSizeDataBlocks or DcbButtonKey.CharSizeLists or DcbButtonKey.CharSizeDcb or
                DcbButtonKey.CharSizeTools or DcbButtonKey.CharSizePos =>
                DcbButtonShape.FullHeight,
            DcbButtonKey.AtpaMileage or DcbButtonKey.AtpaIntrailDistance or DcbButtonKey.AtpaAlertCones or DcbButtonKey.AtpaMonitorCones =>
                DcbButtonShape.FullHeight,

            // Weather shape //
            DcbButtonKey.MainWx1 or DcbButtonKey.MainWx2 or DcbButtonKey.MainWx3 or DcbButtonKey.MainWx4 or DcbButtonKey.MainWx5 or DcbButtonKey.MainWx6 => DcbButtonShape.Weather,

            // Half height behaviors
            _ => DcbButtonShape.HalfHeight
        };
    }

    /// <summary>
    /// True for exactly the BriteDcb..BriteWxc value range that Behavior maps to Spinner. BriteWx
    /// is true, while CharSizeDcb and MainBrite are false.
    /// </summary>
    public static bool DisplayZeroAsOff(this DcbButtonKey key)
    {
        return key is >= DcbButtonKey.BriteDcb and <= DcbButtonKey.BriteWxc;
    }

    /// <summary>
    /// False only for keys in the PrefSlot1..PrefSlot32 value range. Every other key, including
    /// PrefSave and DoneSmall, counts as centered.
    /// </summary>
    public static bool IsVerticallyCentered(this DcbButtonKey key)
    {
        return key is not (>= DcbButtonKey.PrefSlot1 and <= DcbButtonKey.PrefSlot32);
    }

    /// <summary>
    /// Some keys listed here still get Normal from Behavior, such as MainMode, MainSite and
    /// PrefFsstars, so this flag and the behavior type are independent lookups. Every unlisted key
    /// returns false.
    /// </summary>
    public static bool IsPermanentlyDisabled(this DcbButtonKey key)
    {
        return key switch
        {
            DcbButtonKey.MainMode or DcbButtonKey.MainSite => true,
            DcbButtonKey.AuxVol or DcbButtonKey.AuxHistoryRate or DcbButtonKey.AuxCursorHome or DcbButtonKey.AuxCsrSpd or DcbButtonKey.AuxMapUncor or DcbButtonKey.AuxUncor or
                DcbButtonKey.AuxBeaconMode2 or DcbButtonKey.AuxRtqc or DcbButtonKey.AuxMcp or DcbButtonKey.AuxDwellOn or DcbButtonKey.AuxTsas or DcbButtonKey.AuxTimeLine =>
                true,
            DcbButtonKey.BriteBkc or DcbButtonKey.PrefFsstars or DcbButtonKey.PrefChgPin or DcbButtonKey.SsaFilterSysOff or DcbButtonKey.SsaFilterNasIf or
                DcbButtonKey.SsaFilterOpMode or DcbButtonKey.SsaFilterTt or DcbButtonKey.SsaFilterWxHist or DcbButtonKey.SsaFilterOffInd =>
                true,
            _ => false
        };
    }

    /// <summary>
    /// AuxUncor is the only key reported as pushed. It is also in IsPermanentlyDisabled's list, so
    /// it reads as both pushed and disabled.
    /// </summary>
    public static bool IsPermanentlyPushed(this DcbButtonKey key)
    {
        return key == DcbButtonKey.AuxUncor;
    }
}
