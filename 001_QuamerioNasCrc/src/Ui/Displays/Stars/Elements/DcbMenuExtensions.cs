/*
 * Describes each DCB menu: the ordered keys it lays out, which of them show dimmed, and whether it
 * captures the mouse. Main and Aux hold top-level keys. Each submenu repeats a shared block of
 * Main or Aux keys in their original relative order and then appends its own group. DimmedButtons
 * is tied to Buttons by a rule that no code checks: for every submenu the dimmed list is exactly
 * its shared keys. Adding a shared key to a submenu's Buttons therefore means adding it to that
 * submenu's DimmedButtons too.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Stateless extension lookups on DcbMenu. Results depend only on the menu value, so the methods
/// can be called in any order.
/// </summary>
public static class DcbMenuExtensions
{
    /// <summary>
    /// For a supported menu, each call builds a fresh array through new[], so a caller may change
    /// the returned array without affecting other callers or later calls. Keys come back in the
    /// listed order, and nothing sorts them. Main has 29 keys. Maps has 43: seven shared keys,
    /// DoneSmall, MapsClrAll, 32 map keys, MapsGeoMaps and MapsCurrent. Pref has 40 and Brite has
    /// 38.
    /// </summary>
    public static DcbButtonKey[] Buttons(this DcbMenu menu)
    {
        // The shared blocks differ by submenu. Maps and SsaFilter repeat only the six range keys
        // plus MainMaps, without MainMap1..6 or the Wx keys. Brite's block ends at MainBrite and
        // CharSize's at MainCharSize. GiTextFilter repeats the whole Main list except Shift, while
        // SsaFilter keeps Shift. Pref has no shared block. Atpa repeats the Aux list up to
        // AuxTpaAtpa, leaving out AuxTsas, AuxTimeLine and Shift. A DcbMenu value not listed
        // throws ApplicationException.
        return menu switch
        {
            // Main menu
            DcbMenu.Main => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,

                // Main DCB buttons
                DcbButtonKey.MainBrite, DcbButtonKey.MainLdrDir, DcbButtonKey.MainLdr,
                DcbButtonKey.MainCharSize, DcbButtonKey.MainMode, DcbButtonKey.MainPref, DcbButtonKey.MainSite,
                DcbButtonKey.MainSsaFilter, DcbButtonKey.MainGiTextFilter, DcbButtonKey.Shift
            },

            // AUX DCB
            DcbMenu.Aux => new[]
            {
                // Second-level buttons
                DcbButtonKey.AuxVol, DcbButtonKey.AuxHistoryLength, DcbButtonKey.AuxHistoryRate,
                DcbButtonKey.AuxCursorHome, DcbButtonKey.AuxCsrSpd, DcbButtonKey.AuxMapUncor, DcbButtonKey.AuxUncor, DcbButtonKey.AuxBeaconMode2, DcbButtonKey.AuxRtqc, DcbButtonKey.AuxMcp,
                DcbButtonKey.AuxDcbTop, DcbButtonKey.AuxDcbLeft, DcbButtonKey.AuxDcbRight, DcbButtonKey.AuxDcbBottom,
                DcbButtonKey.AuxPtlLnth, DcbButtonKey.AuxPtlOwn, DcbButtonKey.AuxPtlAll,
                DcbButtonKey.AuxDwellOn, DcbButtonKey.AuxTpaAtpa, DcbButtonKey.AuxTsas, DcbButtonKey.AuxTimeLine,

                // Main DCB buttons
                DcbButtonKey.Shift
            },

            // MAPS submenu
            DcbMenu.Maps => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps,

                // Submenu-specific buttons
                DcbButtonKey.DoneSmall, DcbButtonKey.MapsClrAll,
                DcbButtonKey.MapsMap1, DcbButtonKey.MapsMap2, DcbButtonKey.MapsMap3, DcbButtonKey.MapsMap4, DcbButtonKey.MapsMap5, DcbButtonKey.MapsMap6, DcbButtonKey.MapsMap7,
                DcbButtonKey.MapsMap8, DcbButtonKey.MapsMap9, DcbButtonKey.MapsMap10, DcbButtonKey.MapsMap11, DcbButtonKey.MapsMap12, DcbButtonKey.MapsMap13, DcbButtonKey.MapsMap14,
                DcbButtonKey.MapsMap15, DcbButtonKey.MapsMap16, DcbButtonKey.MapsMap17, DcbButtonKey.MapsMap18, DcbButtonKey.MapsMap19, DcbButtonKey.MapsMap20, DcbButtonKey.MapsMap21,
                DcbButtonKey.MapsMap22, DcbButtonKey.MapsMap23, DcbButtonKey.MapsMap24, DcbButtonKey.MapsMap25, DcbButtonKey.MapsMap26, DcbButtonKey.MapsMap27, DcbButtonKey.MapsMap28,
                DcbButtonKey.MapsMap29, DcbButtonKey.MapsMap30, DcbButtonKey.MapsMap31, DcbButtonKey.MapsMap32,
                DcbButtonKey.MapsGeoMaps, DcbButtonKey.MapsCurrent
            },

            // BRITE submenu
            DcbMenu.Brite => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,
                DcbButtonKey.MainBrite,

                // Submenu-specific buttons
                DcbButtonKey.BriteDcb, DcbButtonKey.BriteBkc, DcbButtonKey.BriteMpa, DcbButtonKey.BriteMpb, DcbButtonKey.BriteFdb, DcbButtonKey.BriteLst, DcbButtonKey.BritePos, DcbButtonKey.BriteLdb,
                DcbButtonKey.BriteOth, DcbButtonKey.BriteTls, DcbButtonKey.BriteRr, DcbButtonKey.BriteCmp, DcbButtonKey.BriteBcn, DcbButtonKey.BritePri, DcbButtonKey.BriteHst, DcbButtonKey.BriteWx, DcbButtonKey.BriteWxc,
                DcbButtonKey.DoneLarge
            },

            // CHAR SIZE submenu
            DcbMenu.CharSize => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,
                DcbButtonKey.MainBrite, DcbButtonKey.MainLdrDir, DcbButtonKey.MainLdr, DcbButtonKey.MainCharSize,

                // Submenu-specific buttons
                DcbButtonKey.CharSizeDataBlocks, DcbButtonKey.CharSizeLists, DcbButtonKey.CharSizeDcb, DcbButtonKey.CharSizeTools, DcbButtonKey.CharSizePos,
                DcbButtonKey.DoneLarge
            },

            // PREF submenu
            DcbMenu.Pref => new[]
            {
                // Submenu-specific buttons
                DcbButtonKey.PrefSlot1, DcbButtonKey.PrefSlot2, DcbButtonKey.PrefSlot3, DcbButtonKey.PrefSlot4, DcbButtonKey.PrefSlot5, DcbButtonKey.PrefSlot6, DcbButtonKey.PrefSlot7, DcbButtonKey.PrefSlot8,
                DcbButtonKey.PrefSlot9, DcbButtonKey.PrefSlot10, DcbButtonKey.PrefSlot11, DcbButtonKey.PrefSlot12, DcbButtonKey.PrefSlot13, DcbButtonKey.PrefSlot14, DcbButtonKey.PrefSlot15, DcbButtonKey.PrefSlot16,
                DcbButtonKey.PrefSlot17, DcbButtonKey.PrefSlot18, DcbButtonKey.PrefSlot19, DcbButtonKey.PrefSlot20, DcbButtonKey.PrefSlot21, DcbButtonKey.PrefSlot22, DcbButtonKey.PrefSlot23, DcbButtonKey.PrefSlot24,
                DcbButtonKey.PrefSlot25, DcbButtonKey.PrefSlot26, DcbButtonKey.PrefSlot27, DcbButtonKey.PrefSlot28, DcbButtonKey.PrefSlot29, DcbButtonKey.PrefSlot30, DcbButtonKey.PrefSlot31, DcbButtonKey.PrefSlot32,

                DcbButtonKey.PrefDefault, DcbButtonKey.PrefFsstars, DcbButtonKey.PrefRestore, DcbButtonKey.PrefSave, DcbButtonKey.PrefChgPin, DcbButtonKey.PrefSaveAs, DcbButtonKey.PrefDelete, DcbButtonKey.DoneSmall
            },

            // SSA FILTER submenu
            DcbMenu.SsaFilter => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps,

                // SSA-filter specific buttons
                DcbButtonKey.SsaFilterAll, DcbButtonKey.SsaFilterWx, DcbButtonKey.SsaFilterTime, DcbButtonKey.SsaFilterAltstg, DcbButtonKey.SsaFilterStatus,
                DcbButtonKey.SsaFilterPlan, DcbButtonKey.SsaFilterRadar, DcbButtonKey.SsaFilterCodes, DcbButtonKey.SsaFilterSpc, DcbButtonKey.SsaFilterSysOff, DcbButtonKey.SsaFilterRange, DcbButtonKey.SsaFilterPtl,
                DcbButtonKey.SsaFilterAltFil, DcbButtonKey.SsaFilterNasIf, DcbButtonKey.SsaFilterAirport, DcbButtonKey.SsaFilterOpMode, DcbButtonKey.SsaFilterTt, DcbButtonKey.SsaFilterWxHist, DcbButtonKey.SsaFilterQl, DcbButtonKey.SsaFilterTwOff,
                DcbButtonKey.SsaFilterConCpl, DcbButtonKey.SsaFilterOffInd, DcbButtonKey.SsaFilterCrda, DcbButtonKey.DoneLarge,

                // Main DCB buttons
                DcbButtonKey.MainSsaFilter, DcbButtonKey.MainGiTextFilter, DcbButtonKey.Shift
            },

            // GI TEXT FILTER menu
            DcbMenu.GiTextFilter => new[]
            {
                // Second-level buttons
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,

                // Main DCB buttons
                DcbButtonKey.MainBrite, DcbButtonKey.MainLdrDir, DcbButtonKey.MainLdr,
                DcbButtonKey.MainCharSize, DcbButtonKey.MainMode, DcbButtonKey.MainPref, DcbButtonKey.MainSite,
                DcbButtonKey.MainSsaFilter, DcbButtonKey.MainGiTextFilter,

                // GI Text filter specific buttons
                DcbButtonKey.GiTextFilterMain, DcbButtonKey.GiTextFilterLine1, DcbButtonKey.GiTextFilterLine2, DcbButtonKey.GiTextFilterLine3, DcbButtonKey.GiTextFilterLine4,
                DcbButtonKey.GiTextFilterLine5, DcbButtonKey.GiTextFilterLine6, DcbButtonKey.GiTextFilterLine7, DcbButtonKey.GiTextFilterLine8, DcbButtonKey.GiTextFilterLine9, DcbButtonKey.DoneLarge,
            },

            // ATPA submenu
            DcbMenu.Atpa => new[]
            {
                // Second-level buttons
                DcbButtonKey.AuxVol, DcbButtonKey.AuxHistoryLength, DcbButtonKey.AuxHistoryRate,
                DcbButtonKey.AuxCursorHome, DcbButtonKey.AuxCsrSpd, DcbButtonKey.AuxMapUncor, DcbButtonKey.AuxUncor, DcbButtonKey.AuxBeaconMode2, DcbButtonKey.AuxRtqc, DcbButtonKey.AuxMcp,
                DcbButtonKey.AuxDcbTop, DcbButtonKey.AuxDcbLeft, DcbButtonKey.AuxDcbRight, DcbButtonKey.AuxDcbBottom,
                DcbButtonKey.AuxPtlLnth, DcbButtonKey.AuxPtlOwn, DcbButtonKey.AuxPtlAll,
                DcbButtonKey.AuxDwellOn, DcbButtonKey.AuxTpaAtpa,

                // ATPA submenu buttons
                DcbButtonKey.AtpaMileage, DcbButtonKey.AtpaIntrailDistance, DcbButtonKey.AtpaAlertCones, DcbButtonKey.AtpaMonitorCones, DcbButtonKey.DoneLarge
            },

            _ => throw new ApplicationException($"Unsupported {nameof(DcbMenu)} value: {menu}")
        };
    }

    /// <summary>
    /// Returns the keys to draw dimmed for each menu. Each list is a subset of the same menu's
    /// Buttons result, and a submenu's own group, including its DoneLarge or DoneSmall key, is
    /// never dimmed. For CharSize the list is the 23 keys before CharSizeDataBlocks, which leaves
    /// the five CharSize keys and DoneLarge undimmed. As with Buttons, an unlisted menu throws
    /// ApplicationException.
    /// </summary>
    public static DcbButtonKey[] DimmedButtons(this DcbMenu menu)
    {
        // Main, Aux and Pref return Array.Empty, a shared zero-length instance, so nothing is
        // dimmed in them. Maps dims only its seven shared keys. SsaFilter dims its shared block
        // plus MainSsaFilter, MainGiTextFilter and Shift, which is every key outside the SsaFilter
        // group and DoneLarge. GiTextFilter dims all 28 keys before GiTextFilterMain, and Atpa
        // dims all 19 Aux keys before AtpaMileage.
        return menu switch
        {
            DcbMenu.Main => Array.Empty<DcbButtonKey>(),
            DcbMenu.Aux => Array.Empty<DcbButtonKey>(),
            DcbMenu.Maps => new[]
            {
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps
            },
            DcbMenu.Brite => new[]
            {
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,
                DcbButtonKey.MainBrite
            },
            DcbMenu.CharSize => new[]
            {
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,
                DcbButtonKey.MainBrite, DcbButtonKey.MainLdrDir, DcbButtonKey.MainLdr, DcbButtonKey.MainCharSize,
            },
            DcbMenu.Pref => Array.Empty<DcbButtonKey>(),
            DcbMenu.SsaFilter => new[]
            {
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainSsaFilter, DcbButtonKey.MainGiTextFilter, DcbButtonKey.Shift
            },
            DcbMenu.GiTextFilter => new[]
            {
                DcbButtonKey.MainRange, DcbButtonKey.MainPlaceCntr, DcbButtonKey.MainOffCntr, DcbButtonKey.MainRrSpacing, DcbButtonKey.MainPlaceRr, DcbButtonKey.MainRrCntr,
                DcbButtonKey.MainMaps, DcbButtonKey.MainMap1, DcbButtonKey.MainMap2, DcbButtonKey.MainMap3, DcbButtonKey.MainMap4, DcbButtonKey.MainMap5, DcbButtonKey.MainMap6,
                DcbButtonKey.MainWx1, DcbButtonKey.MainWx2, DcbButtonKey.MainWx3, DcbButtonKey.MainWx4, DcbButtonKey.MainWx5, DcbButtonKey.MainWx6,
                DcbButtonKey.MainBrite, DcbButtonKey.MainLdrDir, DcbButtonKey.MainLdr,
                DcbButtonKey.MainCharSize, DcbButtonKey.MainMode, DcbButtonKey.MainPref, DcbButtonKey.MainSite,
                DcbButtonKey.MainSsaFilter, DcbButtonKey.MainGiTextFilter
            },
            DcbMenu.Atpa => new[]
            {
                DcbButtonKey.AuxVol, DcbButtonKey.AuxHistoryLength, DcbButtonKey.AuxHistoryRate,
                DcbButtonKey.AuxCursorHome, DcbButtonKey.AuxCsrSpd, DcbButtonKey.AuxMapUncor, DcbButtonKey.AuxUncor, DcbButtonKey.AuxBeaconMode2, DcbButtonKey.AuxRtqc, DcbButtonKey.AuxMcp,
                DcbButtonKey.AuxDcbTop, DcbButtonKey.AuxDcbLeft, DcbButtonKey.AuxDcbRight, DcbButtonKey.AuxDcbBottom,
                DcbButtonKey.AuxPtlLnth, DcbButtonKey.AuxPtlOwn, DcbButtonKey.AuxPtlAll,
                DcbButtonKey.AuxDwellOn, DcbButtonKey.AuxTpaAtpa
            },

            _ => throw new ApplicationException($"Unsupported {nameof(DcbMenu)} value: {menu}")
        };
    }

    /// <summary>
    /// True for every submenu and false only for Main and Aux. Pref has no dimmed keys yet still
    /// returns true, so capturing does not follow from DimmedButtons. Unlike the two lookups above,
    /// this one never throws: any DcbMenu value other than Main or Aux gives true, even one that
    /// Buttons would reject.
    /// </summary>
    public static bool CapturesMouse(this DcbMenu menu)
    {
        // `is not (A or B)` negates the whole combined pattern, so both Main and Aux give false.
        // For example, Atpa gives true and Aux gives false.
        return menu is not (DcbMenu.Main or DcbMenu.Aux);
    }
}
