/*
 * Creates and keeps the named Style objects that the Eram display draws with. Each one is built
 * from up to two EramColor values, up to two Bcg values, optional BcgModifier lists and an
 * optional FontSize. The constructor builds the styles, stores the display settings, runs
 * Calculate once and only then registers on the event bus. Calculate finds styles by reflecting
 * over the instance's fields, so the get-only properties and the private color-specific fields are
 * resolved in the same pass. A StylesCalculationRequested event reruns that pass and then
 * publishes DisplayUpdateRequested; the CrrColor methods choose among prebuilt private styles,
 * while the Geomap methods build and resolve a new style on each call.
 */
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

/// <summary>
/// The style properties are get-only and assigned only in the constructor, so a caller that caches
/// one keeps the same instance for the manager's lifetime. Later settings changes reach those
/// cached instances only because Calculate calls Style.Calculate on the same objects again; nothing
/// here replaces a property with a new Style.
/// </summary>
public class StyleManager: IStyleManager
{
    /// <summary>
    /// Target symbol styles are all yellow. All but the unpaired primary symbol use
    /// Bcg.PairedTarget, and that one uses Bcg.UnpairedTarget. They are told apart mainly by
    /// FontSize, with one FontSize member per symbol kind, so resizing one symbol kind means
    /// editing only its FontSize argument in the constructor.
    /// </summary>
    public Style PairedPrimaryTargetSymbols { get; }
    public Style UnpairedPrimaryTargetSymbols { get; }
    public Style SpiBeaconTargetSymbol { get; }
    public Style MciBeaconTargetSymbol { get; }
    public Style VfrBeaconTargetSymbol { get; }
    public Style UnpairedMciAlertIneligibleBeaconTargetSymbol { get; }
    public Style PairedBeaconTargetSymbol { get; }
    public Style ReducedSeparationBeaconTargetSymbol { get; }
    /// <summary>
    /// History styles take FontSize.Derived instead of a fixed size. Paired primary and beacon
    /// histories share Bcg.PairedHistory, while unpaired primary histories are built on
    /// Bcg.UnpairedHistory.
    /// </summary>
    public Style PairedPrimaryTargetHistories { get; }
    public Style BeaconTargetHistories { get; }
    public Style UnpairedPrimaryTargetHistories { get; }
    /// <summary>
    /// The radar-loss message is the one style in this class built on Bcg.SystemBrightness, colored
    /// SystemRed with FontSize.Banner.
    /// </summary>
    public Style NotReceivingRadarMessage { get; }
    /// <summary>
    /// Ldb styles share yellow and Bcg.Ldb and differ by their BcgModifier list: none, Dwell, Sldb,
    /// or Sldb plus Dwell. The two emphasis-box styles carry modifiers but no FontSize, because
    /// they are built with the three-argument shape that ends with the modifier list.
    /// </summary>
    public Style Ldbs { get; }
    public Style LdbsWithDwell { get; }
    public Style LdbEmphasisBox { get; }
    public Style LdbsWithBeaconCodeSelection { get; }
    public Style LdbsWithBeaconSelectionWithDwell { get; }
    public Style LdbEmphasisBoxWithBeaconSelection { get; }
    /// <summary>
    /// Both Dri styles and the route display styles are yellow on Bcg.Fdb. The route symbols take
    /// FontSize.Four and the aircraft identification takes FontSize.Three; line segments and the
    /// termination symbol take no FontSize.
    /// </summary>
    public Style StandardSeparationDri { get; }
    public Style ReducedSeparationDri { get; }
    /// <summary>
    /// The display background sets only the second color, DarkBlue, together with the second Bcg,
    /// Bcg.Background. TimeViewBody is the other style here built on that color and Bcg.
    /// </summary>
    public Style SituationDisplayBackground { get; }
    public Style RouteDisplayFlightPlanPositionSymbol { get; }
    public Style RouteDisplayLineSegments { get; }
    public Style RouteDisplayAircraftIdentification { get; }
    public Style RouteDisplayTruncationSymbol { get; }
    public Style RouteDisplayTerminationSymbol { get; }
    /// <summary>
    /// White on Bcg.Cursor is the recipe for cursor selection emphasis and move frames, both here
    /// and in the views below, so all of these outlines share the Bcg.Cursor group.
    /// </summary>
    public Style CursorSelectionEmphasis { get; }
    public Style MoveFrameOutline { get; }
    /// <summary>
    /// The editor input cursor is built on Bcg.PairedTarget with FontSize.Two, not on Bcg.Cursor
    /// like the selection outlines.
    /// </summary>
    public Style EditorInputAreaCursor { get; }
    /// <summary>
    /// Beacon code view title styles come in opaque and transparent pairs. The opaque one uses the
    /// five-argument shape with Gray as second color and Bcg.Button as second Bcg. The transparent
    /// one uses the seven-argument shape with Black as second color, a null second Bcg and
    /// FontSize.Two in the last position.
    /// </summary>
    public Style BeaconCodeViewMenuTitleSuppressionPickAreaOpaque { get; }
    public Style BeaconCodeViewMenuTitleSuppressionPickAreaTransparent { get; }
    /// <summary>
    /// Body entries: the emphasized entry swaps the two colors of the plain entry, so White on
    /// Black becomes Black on White. It also moves Bcg.Derived from the third argument to the
    /// fourth and leaves the first Bcg null.
    /// </summary>
    public Style BeaconCodeViewBorder { get; }
    public Style BeaconCodeViewBodyEntry { get; }
    public Style BeaconCodeViewBodyEntryWithEmphasis { get; }
    /// <summary>
    /// Scroll bars differ only by color: White when emphasized and Gray when deemphasized, both on
    /// Bcg.Derived. The CrrView and Mca views use DarkGray for their deemphasized bars instead.
    /// </summary>
    public Style BeaconCodeViewScrollBarsEmphasized { get; }
    public Style BeaconCodeViewScrollBarsDeemphasized { get; }
    public Style BeaconCodeViewCursorSelectionEmphasis { get; }
    /// <summary>
    /// Popup delete and input title pick areas are White on Gray with Bcg.Text and Bcg.Button.
    /// Input text is White on Black and input errors are Yellow on Black, both with a null second
    /// Bcg. Outlines and borders are White on Bcg.Border.
    /// </summary>
    public Style BeaconCodeViewPopupDeletePickArea { get; }
    public Style BeaconCodeViewPopupDeletePickAreaOutline { get; }
    public Style BeaconCodeViewPopupInputTitleClosePickAreas { get; }
    public Style BeaconCodeViewPopupInputText { get; }
    public Style BeaconCodeViewPopupInputErrorText { get; }
    public Style BeaconCodeViewPopupInputBorder { get; }

    /// <summary>
    /// Emphasized or opaque menu pick areas are White on Gray with Bcg.Button, and deemphasized or
    /// semi-transparent ones are White on Black with no second Bcg. The lines, columns, font size
    /// and brightness pick areas use IncDecGreen as second color, the same color the inc/dec
    /// buttons use.
    /// </summary>
    public Style BeaconCodeViewMenuTitleClosePickAreas { get; }
    public Style BeaconCodeViewMenuOpaquePickAreaSemiTransparent { get; }
    public Style BeaconCodeViewMenuOpaquePickAreaOpaque { get; }
    public Style BeaconCodeViewMenuBorderPickAreaEmphasized { get; }
    public Style BeaconCodeViewMenuBorderPickAreaDeemphasized { get; }
    public Style BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas { get; }
    public Style BeaconCodeViewMenuSortPickAreaEmphasized { get; }
    public Style BeaconCodeViewMenuSortPickAreaDeemphasized { get; }
    public Style BeaconCodeViewMenuOutlines { get; }
    /// <summary>
    /// Altitude limits styles form three parallel groups, for beacon/radar targets, for Ldbs and a
    /// general group, all built with one recipe. Labels, button text and input text are White on
    /// Bcg.Text with FontSize.Toolbar, borders are White on Bcg.Border, and input errors are Yellow
    /// on Bcg.Text. The menu background uses the same Gray on Bcg.Toolbar recipe as Toolbar.
    /// </summary>
    public Style AltitudeLimitsMenuBorder { get; }
    public Style AltitudeLimitsMenuBackground { get; }
    public Style BeaconRadarTargetAltitudeLimitsLabel { get; }
    public Style BeaconRadarTargetAltitudeLimitsSettingButtonText { get; }
    public Style BeaconRadarTargetAltitudeLimitsSettingButtonBorder { get; }
    public Style BeaconRadarTargetAltitudeLimitsSettingInputText { get; }
    public Style BeaconRadarTargetAltitudeLimitsSettingInputBorder { get; }
    public Style BeaconRadarTargetAltitudeLimitsSettingInputError { get; }
    public Style LdbAltitudeLimitsLabel { get; }
    public Style LdbAltitudeLimitsSettingButtonText { get; }
    public Style LdbAltitudeLimitsSettingButtonBorder { get; }
    public Style LdbAltitudeLimitsSettingInputText { get; }
    public Style LdbAltitudeLimitsSettingInputBorder { get; }
    public Style LdbAltitudeLimitsSettingInputError { get; }
    public Style AltitudeLimitsDisplayButtonLabel { get; }
    public Style AltitudeLimitsSettingButtonText { get; }
    public Style AltitudeLimitsSettingButtonBorder { get; }
    public Style AltitudeLimitsSettingInputText { get; }
    public Style AltitudeLimitsSettingInputBorder { get; }
    public Style AltitudeLimitsSettingInputError { get; }
    /// <summary>
    /// Nexrad intensity styles are built on Bcg.Nexrad, take their colors from the Nexrad members
    /// of EramColor and have no FontSize.
    /// </summary>
    public Style NexradLowIntensity { get; }
    public Style NexradMediumIntensity { get; }
    public Style NexradHighIntensity { get; }
    /// <summary>
    /// Each plain Fdb style from FdbDataSelectableHsfIndicatorLiaIndicator to FdbPortalFence has a
    /// FdbWithEmphasis counterpart further down, and so do the RdbCrr field styles. Each
    /// counterpart is built with the same color, Bcg and FontSize plus BcgModifier.Dwell.
    /// </summary>
    public Style FdbDataSelectableHsfIndicatorLiaIndicator { get; }
    public Style FdbHsfIdicatorNotSelectable { get; }
    public Style FdbVriIndicator { get; }
    public Style FdbFieldA { get; }
    public Style FdbFieldADataBlockSelectionEmphasis { get; }
    public Style FdbLeaderLinesVelocityVector { get; }
    public Style FdbFlatTrackSymbols { get; }
    public Style FdbFreeTrackSymbols { get; }
    public Style FdbCoastTrackSymbols { get; }
    public Style FdbHoldTrackSymbols { get; }
    public Style Fdb4thLineData { get; }
    public Style FdbPointOutIndicatorP { get; }
    public Style FdbPointOutIndicatorA { get; }
    public Style FdbNotYourControlIndicator { get; }
    public Style FdbManualOnFrequency { get; }
    public Style FdbNonRvsmIndicator { get; }
    public Style FdbPortalFence { get; }
    public Style FdbSatCommIndicator { get; }

    /// <summary>
    /// Returns one of four prebuilt styles chosen by CrrColor. Green, Coral and Yellow map to their
    /// own fields, and any other value falls to the white style. Because the fields are built once,
    /// repeated calls with the same color return the same instance, which Calculate keeps current.
    /// For example, CrrColor.Coral yields mFdbRdbCrrFieldCoral, which is Coral on Bcg.Derived with
    /// FontSize.Rdb.
    /// </summary>
    public Style FdbRdbCrrField(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mFdbRdbCrrFieldGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mFdbRdbCrrFieldCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mFdbRdbCrrFieldYellow,
            _ => mFdbRdbCrrFieldWhite
        };
    }

    /// <summary>
    /// CrrView title and suppression pick areas use the same opaque and transparent recipe as the
    /// beacon code view. Its move frame is White on Bcg.Cursor and its border is White on
    /// Bcg.Border.
    /// </summary>
    public Style CrrViewMenuTitleSuppressionPickAreaOpaque { get; }
    public Style CrrViewMenuTitleSuppressionPickAreaTransparent { get; }
    public Style CrrViewMoveFrame { get; }
    public Style CrrViewBorder { get; }
    /// <summary>
    /// Selects the header style by CrrColor, with the same fallback as FdbRdbCrrField: unmatched
    /// colors get the white variant. Each variant is the CrrColor's color on Black with Bcg.Derived
    /// first and FontSize.Derived, so header text follows the derived size rather than a fixed one.
    /// </summary>
    public Style CrrViewSdlgHeader(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mCrrViewSdlgHeaderGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mCrrViewSdlgHeaderCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mCrrViewSdlgHeaderYellow,
            _ => mCrrViewSdlgHeaderWhite
        };
    }

    /// <summary>
    /// Selects the selection-emphasis header by CrrColor, and each variant inverts the plain
    /// header. For CrrColor.Yellow the plain style is Yellow on Black with Bcg.Derived third, while
    /// this one is Black on Yellow with Bcg.Derived fourth and a null third argument. Unmatched
    /// colors fall to the white variant.
    /// </summary>
    public Style CrrViewSdlgHeaderWithSelectionEmphasis(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mCrrViewSdlgHeaderWithSelectionEmphasisGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mCrrViewSdlgHeaderWithSelectionEmphasisCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mCrrViewSdlgHeaderWithSelectionEmphasisYellow,
            _ => mCrrViewSdlgHeaderWithSelectionEmphasisWhite
        };
    }

    /// <summary>
    /// Flight entries use the same White-on-Black and Black-on-White inversion as the headers, but
    /// with fixed White rather than a per-CrrColor choice.
    /// </summary>
    public Style CrrViewFlightEntry { get; }
    public Style CrrViewFlightEntryWithSelectionEmphasis { get; }
    public Style CrrViewSdlgPanelOutline { get; }
    /// <summary>
    /// Panel labels are built with the same arguments as the plain headers but are separate
    /// instances in their own fields, so changing one group's recipe leaves the other untouched.
    /// Unmatched colors fall to the white variant.
    /// </summary>
    public Style CrrViewSdlgPanelLabel(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mCrrViewSdlgPanelLabelGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mCrrViewSdlgPanelLabelCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mCrrViewSdlgPanelLabelYellow,
            _ => mCrrViewSdlgPanelLabelWhite
        };
    }

    /// <summary>
    /// Display labels differ from the panel labels only in their size: FontSize.Three, a fixed
    /// size, in place of FontSize.Derived. Unmatched colors fall to the white variant.
    /// </summary>
    public Style SdlgLabelOnDisplay(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mSdlgLabelOnDisplayGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mSdlgLabelOnDisplayCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mSdlgLabelOnDisplayYellow,
            _ => mSdlgLabelOnDisplayWhite
        };
    }

    /// <summary>
    /// CrrView scroll bars are White when emphasized and DarkGray when deemphasized. Its cursor
    /// selection emphasis is White on Bcg.Cursor.
    /// </summary>
    public Style CrrViewScrollBarsEmphasized { get; }
    public Style CrrViewScrollBarsDeemphasized { get; }
    public Style CrrViewCursorSelectionEmphasis { get; }
    /// <summary>
    /// CrrView menu pick areas follow the shared menu recipe. Emphasized, opaque and close areas
    /// are White on Gray with Bcg.Button, and deemphasized and semi-transparent ones are White on
    /// Black without a second Bcg. The lines, font size and brightness area has IncDecGreen behind
    /// it.
    /// </summary>
    public Style CrrViewMenuTitleClosePickAreas { get; }
    public Style CrrViewMenuOpaquePickAreaSemiTransparent { get; }
    public Style CrrViewMenuOpaquePickAreaOpaque { get; }
    public Style CrrViewMenuBorderPickAreaEmphasized { get; }
    public Style CrrViewMenuBorderPickAreaDeemphasized { get; }
    public Style CrrViewMenuMenuLinesFontSizeBrightnessPickArea { get; }
    public Style CrrViewMenuListPickAreaEmphasized { get; }
    public Style CrrViewMenuListPickAreaDeemphasized { get; }

    /// <summary>
    /// Selects the menu color pick area by CrrColor: the CrrColor's color on Black with Bcg.Derived
    /// and FontSize.Two. Unmatched colors fall to the white variant.
    /// </summary>
    public Style CrrViewMenuColorPickArea(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mCrrViewMenuColorPickAreaGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mCrrViewMenuColorPickAreaCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mCrrViewMenuColorPickAreaYellow,
            _ => mCrrViewMenuColorPickAreaWhite
        };
    }
    
    /// <summary>
    /// Range color pick areas are exposed as eight separate properties instead of through a
    /// CrrColor switch. The plain ones carry the base color on Bcg.Derived. The Emphasis ones use
    /// SystemGreen, BrightCoral, SystemWhite and SystemYellow on Bcg.Text, and none of the eight
    /// takes a FontSize.
    /// </summary>
    public Style CrrViewMenuRangeColorPickAreaGreen { get; }
    public Style CrrViewMenuRangeColorPickAreaCoral { get; }
    public Style CrrViewMenuRangeColorPickAreaWhite { get; }
    public Style CrrViewMenuRangeColorPickAreaYellow { get; }
    public Style CrrViewMenuRangeColorPickAreaEmphasisGreen { get; }
    public Style CrrViewMenuRangeColorPickAreaEmphasisCoral { get; }
    public Style CrrViewMenuRangeColorPickAreaEmphasisWhite { get; }
    public Style CrrViewMenuRangeColorPickAreaEmphasisYellow { get; }

    /// <summary>
    /// Group labels are built with the same arguments as the menu color pick areas but live in
    /// their own fields. Unmatched colors fall to the white variant.
    /// </summary>
    public Style CrrViewMenuGroupLabel(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mCrrViewMenuGroupLabelGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mCrrViewMenuGroupLabelCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mCrrViewMenuGroupLabelYellow,
            _ => mCrrViewMenuGroupLabelWhite
        };
    }

    /// <summary>
    /// Each delete popup, whether for single entries, all entries or groups, pairs a White-on-Gray
    /// Bcg.Button pick area with a White Bcg.Border outline.
    /// </summary>
    public Style CrrViewMenuOutlines { get; }
    public Style CrrViewDeleteEntryPopup { get; }
    public Style CrrViewDeleteEntryPopupOutline { get; }
    public Style CrrViewDeleteAllPopup { get; }
    public Style CrrViewDeleteAllPopupOutline { get; }
    public Style CrrViewDeleteGroupPopup { get; }
    public Style CrrViewDeleteGroupPopupOutline { get; }
    /// <summary>
    /// These are the emphasis counterparts of the Fdb styles above, keeping the same color, Bcg and
    /// FontSize and adding BcgModifier.Dwell to the modifier list. Where the plain style already
    /// had a modifier (Line4, Portal or C24), the list holds both.
    /// </summary>
    public Style FdbWithEmphasisDataSelectableHsfIndicatorLiaIndicator { get; }
    public Style FdbWithEmphasisHsfIdicatorNotSelectable { get; }
    public Style FdbWithEmphasisVriIndicator { get; }
    public Style FdbWithEmphasisFieldA { get; }
    public Style FdbWithEmphasisFieldADataBlockSelectionEmphasis { get; }
    public Style FdbWithEmphasisLeaderLinesVelocityVector { get; }
    public Style FdbWithEmphasisFlatTrackSymbols { get; }
    public Style FdbWithEmphasisFreeTrackSymbols { get; }
    public Style FdbWithEmphasisCoastTrackSymbols { get; }
    public Style FdbWithEmphasisHoldTrackSymbols { get; }
    public Style FdbWithEmphasis4thLineData { get; }
    public Style FdbWithEmphasisPointOutIndicatorP { get; }
    public Style FdbWithEmphasisPointOutIndicatorA { get; }
    public Style FdbWithEmphasisNotYourControlIndicator { get; }
    public Style FdbWithEmphasisManualOnFrequency { get; }
    public Style FdbWithEmphasisNonRvsmIndicator { get; }
    public Style FdbWithEmphasisPortalFence { get; }

    /// <summary>
    /// Uses the same CrrColor selection as FdbRdbCrrField but returns the Dwell-modified fields.
    /// For CrrColor.Green the result is Green on Bcg.Derived with [Dwell] and FontSize.Rdb, and
    /// unmatched colors get the white variant.
    /// </summary>
    public Style FdbWithEmphasisRdbCrrField(global::Quamerio.Nas.Common.CrrColor color)
    {
        return color switch
        {
            global::Quamerio.Nas.Common.CrrColor.Green => mFdbWithEmphasisRdbCrrFieldGreen,
            global::Quamerio.Nas.Common.CrrColor.Coral => mFdbWithEmphasisRdbCrrFieldCoral,
            global::Quamerio.Nas.Common.CrrColor.Yellow => mFdbWithEmphasisRdbCrrFieldYellow,
            _ => mFdbWithEmphasisRdbCrrFieldWhite
        };
    }

    /// <summary>
    /// FdbEmphasisBox and CdbEmphasisBox are Yellow on Bcg.Fdb with Dwell and no FontSize, the same
    /// recipe as the Fdb leader-line emphasis style.
    /// </summary>
    public Style FdbEmphasisBox { get; }
    /// <summary>
    /// Cdb styles reuse Bcg.Fdb and the Fdb font sizes, except track symbols, which take
    /// FontSize.CdbTrackSymbol. Each CdbWithEmphasis style adds Dwell to its plain counterpart. The
    /// field A selection styles put Yellow in the second color slot and leave the first color null.
    /// </summary>
    public Style Cdb { get; }
    public Style CdbVri { get; }
    public Style CdbFieldA { get; }
    public Style CdbFieldAWithSelectionEmphasis { get; }
    public Style CdbLeaderLinesVelocityVector { get; }
    public Style CdbTrackSymbols { get; }
    public Style CdbWithEmphasis { get; }
    public Style CdbWithEmphasisVri { get; }
    public Style CdbWithEmphasisFieldA { get; }
    public Style CdbWithEmphasisFieldAWithSelectionEmphasis { get; }
    public Style CdbWithEmphasisLeaderLinesVelocityVector { get; }
    public Style CdbWithEmphasisTrackSymbols { get; }
    public Style CdbEmphasisBox { get; }
    /// <summary>
    /// Altimeter settings view styles follow the list-view recipe. Title and suppression areas have
    /// opaque and transparent variants, entries are White on Black, selected entries are inverted
    /// to Black on White, and scroll bars are White or Gray on Bcg.Derived.
    /// </summary>
    public Style AltimeterSettingsViewMenuTitleSuppressionPickAreaOpaque { get; }
    public Style AltimeterSettingsViewMenuTitleSuppressionPickAreaTransparent { get; }
    public Style AltimeterSettingsViewBorder { get; }
    /// <summary>
    /// Tear-off styles set only a second color on Bcg.Derived: Gold when not torn off and Gray when
    /// torn off.
    /// </summary>
    public Style AltimeterSettingsViewTearOffNotTornOff { get; }
    public Style AltimeterSettingsViewTearOffTornOff { get; }
    public Style AltimeterSettingsViewEntry { get; }
    public Style AltimeterSettingsViewEntrySelected { get; }
    public Style AltimeterSettingsViewScrollBarsEmphasized { get; }
    public Style AltimeterSettingsViewScrollBarsDeemphasized { get; }
    public Style AltimeterSettingsViewCursorSelection { get; }
    /// <summary>
    /// Delete and close areas are White on Gray with Bcg.Button, and transparent and deemphasized
    /// areas are White on Black with no second Bcg. The lines, columns, font and brightness areas
    /// sit on IncDecGreen, and outlines are White on Bcg.Border.
    /// </summary>
    public Style AltimeterSettingsViewPopupDelete { get; }
    public Style AltimeterSettingsViewTimeAttention { get; }
    public Style AltimeterSettingsViewBelow2992Attention { get; }
    public Style AltimeterSettingsViewPopupDeleteOutline { get; }
    public Style AltimeterSettingsViewMenuClosePickArea { get; }
    public Style AltimeterSettingsViewMenuOpaquePickAreaTransparent { get; }
    public Style AltimeterSettingsViewMenuOpaquePickAreaOpaque { get; }
    public Style AltimeterSettingsViewMenuBorderTearoffPickAreasEmphasized { get; }
    public Style AltimeterSettingsViewMenuBorderTearoffPickAreasDeemphasized { get; }
    public Style AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas { get; }
    public Style AltimeterSettingsViewMenuTemplatePickArea { get; }
    public Style AltimeterSettingsViewMenuOutline { get; }
    /// <summary>
    /// The weather station report view mirrors the altimeter settings view's groups and recipes,
    /// including the Gold and Gray tear-off styles and the White and Gray scroll bars.
    /// </summary>
    public Style WeatherStationReportViewMenuTitleSuppressionPickAreaOpaque { get; }
    public Style WeatherStationReportViewMenuTitleSuppressionPickAreaTransparent { get; }
    public Style WeatherStationReportViewBorder { get; }
    public Style WeatherStationReportTearOffNotTornOff { get; }
    public Style WeatherStationReportTearOffTornOff { get; }
    public Style WeatherStationReportViewEntry { get; }
    public Style WeatherStationReportViewEntryEmphasized { get; }
    public Style WeatherStationReportViewScollBarsEmphasized { get; }
    public Style WeatherStationReportViewScollBarsDeemphasized { get; }
    public Style WeatherStationReportViewTimeAttention { get; }
    public Style WeatherStationReportViewCursorEmphasis { get; }
    /// <summary>
    /// Popup input text is White on Black and input errors are Yellow on Black, both with Bcg.Text
    /// and FontSize.Two. The input title and menu title close areas take Bcg.Derived as their first
    /// Bcg.
    /// </summary>
    public Style WeatherStationReportViewPopUpDelete { get; }
    public Style WeatherStationReportViewPopUpDeleteOutline { get; }
    public Style WeatherStationReportViewPopUpInputTitleClosePickAreas { get; }
    public Style WeatherStationReportViewPopUpInputBoxInput { get; }
    public Style WeatherStationReportViewPopUpInputBoxError { get; }
    public Style WeatherStationReportViewPopUpInputBorder { get; }
    public Style WeatherStationReportViewMenuTitleClosePickAreas { get; }
    public Style WeatherStationReportViewMenuOpaquePickAreaTransparent { get; }
    public Style WeatherStationReportViewMenuOpaquePickAreaOpaque { get; }
    /// <summary>
    /// Active menu pick areas are White on Gray with Bcg.Button, and inactive ones are White on
    /// Black without a second Bcg.
    /// </summary>
    public Style WeatherStationReportViewMenuPickAreaActive { get; }
    public Style WeatherStationReportViewMenuPickAreaInactive { get; }
    public Style WeatherStationReportViewMenuLinesFontBrightnessPickAreas { get; }
    public Style WeatherStationReportViewMenuBorder { get; }
    /// <summary>
    /// Mca feedback marks differ only in color, Green for the check mark and Red for the X mark,
    /// both on Black with Bcg.Derived and FontSize.Derived.
    /// </summary>
    public Style McaFeedbackAreaCheckMark { get; }
    public Style McaFeedbackAreaXMark { get; }
    public Style McaViewPreviewAreaFeedbackAreaText { get; }
    public Style McaViewPreviewAreaFeedbackAreaSeparatorLine { get; }
    /// <summary>
    /// Mca cursor symbols share Bcg.PairedTarget with the editor input cursor but take
    /// FontSize.Derived instead of FontSize.Two.
    /// </summary>
    public Style McaViewOverstrikeCursorSymbol { get; }
    public Style McaViewInsertCursorSymbol { get; }
    /// <summary>
    /// The Mca view has a White border, a White Bcg.Cursor move frame and cursor emphasis, and
    /// scroll bars that are White or DarkGray on Bcg.Derived.
    /// </summary>
    public Style McaViewBorder { get; }
    public Style McaViewMoveFrame { get; }
    public Style McaViewScrollBarsEmphasized { get; }
    public Style McaViewScrollBarsDeemphasized { get; }
    public Style McaViewCursorEmphasis { get; }
    /// <summary>
    /// Mca menu adjusters for brightness, font size, Pa lines and width are White on IncDecGreen
    /// with Bcg.Button. The close and title areas use Gray instead.
    /// </summary>
    public Style McaViewMenuBrightnessPickArea { get; }
    public Style McaViewMenuFontSizePickArea { get; }
    public Style McaViewMenuPaLinesPickArea { get; }
    public Style McaViewMenuWidthPickArea { get; }
    public Style McaViewMenuClosePickArea { get; }
    public Style McaViewMenuTitle { get; }
    /// <summary>
    /// Response area styles reuse the view recipes. The body is derived White on Black, the border
    /// is White, the move frame is White on Bcg.Cursor, scroll bars are White or Gray, adjusters
    /// use IncDecGreen, close and title areas are Gray, and the clear area is Black without a
    /// second Bcg.
    /// </summary>
    public Style ResponseAreaViewBody { get; }
    public Style ResponseAreaViewBorder { get; }
    public Style ResponseAreaMoveFrame { get; }
    public Style ResponseAreaViewScrollBarsEmphasized { get; }
    public Style ResponseAreaViewScrollBarsDeemphasized { get; }
    public Style ResponseAreaViewMenuBrightnessPickArea { get; }
    public Style ResponseAreaViewMenuFontSizePickArea { get; }
    public Style ResponseAreaViewMenuWidthPickArea { get; }
    public Style ResponseAreaViewMenuClosePickArea { get; }
    public Style ResponseAreaViewMenuClearPickArea { get; }
    public Style ResponseAreaViewMenuTitle { get; }
    /// <summary>
    /// The check list body sets only a Black second color and passes null for both Bcg arguments.
    /// Header, menu and suppression pick areas come in Gray opaque and Black transparent variants
    /// on Bcg.Derived.
    /// </summary>
    public Style CheckListViewBody { get; }
    public Style CheckListViewBorder { get; }
    public Style CheckListViewHeaderOpaque { get; }
    public Style CheckListViewMenuPickAreaOpaque { get; }
    public Style CheckListViewSuppressionPickAreaOpaque { get; }
    public Style CheckListViewHeaderTransparent { get; }
    public Style CheckListViewMenuPickAreaTransparent { get; }
    public Style CheckListViewSuppressionPickAreaTransparent { get; }
    /// <summary>
    /// Active entries use Bcg.Derived in both Bcg slots through the five-argument shape. Inactive
    /// entries are White on Black with no second Bcg.
    /// </summary>
    public Style CheckListViewEntryActive { get; }
    public Style CheckListViewEntryInactive { get; }
    /// <summary>
    /// Scroll pick areas use a four-argument shape with two colors, Bcg.Derived first and null
    /// second, and no FontSize.
    /// </summary>
    public Style CheckListViewScrollPickAreasEmphasized { get; }
    public Style CheckListViewScrollPickAreasDeemphasized { get; }
    public Style CheckListViewMoveFrame { get; }
    /// <summary>
    /// Active or opaque check list menu areas are White on Gray with Bcg.Button, and inactive ones
    /// are White on Black. The adjusters, including the highlight brightness area, sit on
    /// IncDecGreen.
    /// </summary>
    public Style CheckListViewMenuBorderPickAreaActive { get; }
    public Style CheckListViewMenuBorderPickAreaInactive { get; }
    public Style CheckListViewMenuBrightnessPickArea { get; }
    public Style CheckListViewMenuHighlightBrightnessPickArea { get; }
    public Style CheckListViewMenuFontSizePickArea { get; }
    public Style CheckListViewMenuLinesPickAreaSelectable { get; }
    public Style CheckListViewMenuOpaquePickAreaActive { get; }
    public Style CheckListViewMenuOpaquePickAreaInactive { get; }
    public Style CheckListViewMenuClosePickArea { get; }
    public Style CheckListViewMenuTitle { get; }
    public Style CheckListViewMenuCursorEmphasis { get; }
    /// <summary>
    /// The time view body is White on DarkBlue with Bcg.Derived and Bcg.Background, sharing its
    /// background color and Bcg with SituationDisplayBackground.
    /// </summary>
    public Style TimeViewBody { get; }
    public Style TimeViewBorder { get; }
    public Style TimeViewMoveOutline { get; }
    /// <summary>
    /// Time view menu styles follow the same active/inactive, IncDecGreen and Gray title recipe as
    /// the check list menu.
    /// </summary>
    public Style TimeViewMenuBorderPickAreaActive { get; }
    public Style TimeViewMenuBorderPickAreaInactive { get; }
    public Style TimeViewMenuBrightnessPickArea { get; }
    public Style TimeViewMenuFontSizePickArea { get; }
    public Style TimeViewMenuOpaquePickAreaActive { get; }
    public Style TimeViewMenuOpaquePickAreaInactive { get; }
    public Style TimeViewMenuClosePickArea { get; }
    public Style TimeViewMenuTitle { get; }
    public Style TimeViewMenuCursorEmphasis { get; }
    /// <summary>
    /// Button control pick areas set only a second color on Bcg.Button: BrightGold for the two
    /// eligible cases and Gray when neither copy nor move is eligible.
    /// </summary>
    public Style ButtonControlPickAreaEligibleMoveIneligibleCopy { get; }
    public Style ButtonControlPickAreaEligibleCopyIneligibleMove { get; }
    public Style ButtonControlPickAreaIneligibleCopyIneligibleMove { get; }
    public Style ButtonControlPickAreaBorder { get; }
    /// <summary>
    /// ButtonExpansionOutline is Yellow on Bcg.Border, unlike the White borders used elsewhere.
    /// </summary>
    public Style ButtonExpansionOutline { get; }
    public Style ButtonMoveFrame { get; }
    /// <summary>
    /// The active emphasized command button has BurntCoral behind it, the other states have Teal,
    /// and the unemphasized state uses Gray text. All of these take FontSize.Toolbar, and the
    /// active outline is White on Bcg.Cursor.
    /// </summary>
    public Style CommandButtonActiveOutline { get; }
    public Style CommandButtonPickAreaWithEmphasisActive { get; }
    public Style CommandButtonPickAreaWithEmphasis { get; }
    public Style CommandButtonPickAreaWithoutEmphasis { get; }
    public Style CommandButtonPickAreaBorder { get; }
    public Style ToolbarCursorSelectionEmphasisBox { get; }
    /// <summary>
    /// DeletionX is White on Bcg.Border.
    /// </summary>
    public Style DeletionX { get; }
    /// <summary>
    /// The horizontal toolbar background is Gray on Bcg.Toolbar, the same recipe as Toolbar and the
    /// altitude limits menu background. Its move pick areas are White on Gray with Bcg.Button.
    /// </summary>
    public Style HorizontalToolbar { get; }
    public Style HorizontalToolbarMoveDownPickArea { get; }
    public Style HorizontalToolbarMoveDownPickAreaBorder { get; }
    public Style HorizontalToolbarMoveUpPickArea { get; }
    public Style HorizontalToolbarMoveUpPickAreaBorder { get; }
    /// <summary>
    /// Inc/dec buttons, plain and auto-repeat alike, are White on IncDecGreen with Bcg.Button and
    /// FontSize.Toolbar.
    /// </summary>
    public Style IncDecButtonPickArea { get; }
    public Style IncDecButtonPickAreaBorder { get; }
    public Style IncDecAutoRepeatButtonPickArea { get; }
    public Style IncDecAutoRepeatButtonPickAreaBorder { get; }
    /// <summary>
    /// Menu buttons are BurntCoral when active and Blue when inactive, with Gray text for the
    /// inactive deemphasized state.
    /// </summary>
    public Style MenuButtonPickAreaActive { get; }
    public Style MenuButtonPickAreaInactive { get; }
    public Style MenuButtonPickAreaInactiveDeemphasis { get; }
    public Style MenuButtonPickAreaBorder { get; }
    /// <summary>
    /// Press-and-hold buttons invert between states. The active state is a Gray pick area with a
    /// Black cut corner that passes null for both Bcg values. The inactive state is a Black pick
    /// area with a Gray cut corner on Bcg.Button.
    /// </summary>
    public Style PressHoldButtonPickAreaActive { get; }
    public Style PressHoldButtonCutCornerActive { get; }
    public Style PressHoldButtonPickAreaInactive { get; }
    public Style PressHoldButtonCutCornerInactive { get; }
    public Style PressHoldButtonBorder { get; }
    /// <summary>
    /// The status view button style is White on Black with Bcg.Text, a null second Bcg and
    /// FontSize.Toolbar.
    /// </summary>
    public Style StatusViewDisplayButtonInactiveNoUnacknowledged { get; }
    /// <summary>
    /// Toggle buttons are White on Gray when active and selectable, LightGray text on Gray when
    /// active but not selectable, and White on Black without a second Bcg when inactive.
    /// </summary>
    public Style ToggleButtonPickAreaActiveSelectable { get; }
    public Style ToggleButtonPickAreaActiveNotSelectable { get; }
    public Style ToggleButtonPickAreaInactive { get; }
    public Style ToggleButtonBorder { get; }
    /// <summary>
    /// The interior border is the only style on Bcg.ToolbarBorder. Toolbar selection emphasis is
    /// Green on Bcg.Cursor rather than the White used for cursor emphasis elsewhere.
    /// </summary>
    public Style Toolbar { get; }
    public Style ToolbarInteriorBorder { get; }
    public Style ToolbarSelectionEmphasis { get; }
    /// <summary>
    /// Toolbar font size buttons differ only in text color, Gray when deemphasized and White when
    /// emphasized, over IncDecGreen.
    /// </summary>
    public Style ToolbarFontSizeButtonPickAreaDeemphasized { get; }
    public Style ToolbarFontSizeButtonPickAreaEmphasized { get; }
    /// <summary>
    /// In the point-out acknowledge popup, body text is Yellow for the initiator, Cyan for the
    /// receiver and White once acknowledged, each on Black with FontSize.Two. The title and close
    /// area are White on Gray with Bcg.Button.
    /// </summary>
    public Style PointOutAcknowledgePopUpTitle { get; }
    public Style PointOutAcknowledgePopUpClosePickArea { get; }
    public Style PointOutAcknowledgePopUpClosePickAreaCursorEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyBorder { get; }
    public Style PointOutAcknowledgePopUpBodyWithInitiatorEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyWithInitiatorCursorSelectionEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyWithReceiverEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyWithReceiverCursorSelectionEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis { get; }
    public Style PointOutAcknowledgePopUpBodyWithAcknowledgedCursorSelectionEmphasis { get; }
    /// <summary>
    /// Fdb menu styles: selection emphasis is White on Bcg.Cursor and pick areas are White on Gray.
    /// Invalid text is LightGray and error text Yellow, both on Bcg.Text. The scroll-down styles
    /// are Gray or White without FontSize, and the emphasis background is BurntCoral on Bcg.Button.
    /// </summary>
    public Style FdbMenuCursorSelectionEmphasis { get; }
    public Style FdbMenuPickAreaBackground { get; }
    public Style FdbMenuScrollDownDeemphasized { get; }
    public Style FdbMenuInvalid { get; }
    public Style FdbMenuScrollDownEmphasized { get; }
    public Style FdbMenuCurrentValue { get; }
    public Style FdbMenuInputError { get; }
    public Style FdbMenuEmphasisBackground { get; }
    public Style FdbMenuOutlines { get; }
    /// <summary>
    /// Ground data blocks are Yellow on Bcg.Fdb with FontSize.Zero. Ground targets are White and
    /// heavy targets Cyan, both on Bcg.PairedTarget without FontSize.
    /// </summary>
    public Style GroundDataBlocks { get; }
    public Style GroundTargets { get; }
    public Style GroundHeavyTargets { get; }
    /// <summary>
    /// Scope markers are Green for waypoints (Bcg.Text) and locations (Bcg.Cursor), and White for
    /// centerlines (Bcg.Text).
    /// </summary>
    public Style ScopeMarkerWaypoints { get; }
    public Style ScopeMarkerLocations { get; }
    public Style ScopeMarkerCenterlines { get; }

    /// <summary>
    /// Settings passed to each Style.Calculate call; they also supply the event scope that
    /// HandleEvent publishes on. The field is assigned once in the constructor, before the first
    /// Calculate.
    /// </summary>
    private readonly Settings.EramDisplaySettings mDisplaySettings;

    /// <summary>
    /// Backing styles for the CrrColor methods, eight groups of four: one for each color the
    /// switches name plus the white fallback. They are private and readonly, so only the
    /// constructor sets them, and Calculate still reaches them because it asks reflection for
    /// non-public fields.
    /// </summary>
    private readonly Style mFdbRdbCrrFieldGreen;
    private readonly Style mFdbRdbCrrFieldCoral;
    private readonly Style mFdbRdbCrrFieldYellow;
    private readonly Style mFdbRdbCrrFieldWhite;
    private readonly Style mCrrViewSdlgHeaderGreen;
    private readonly Style mCrrViewSdlgHeaderCoral;
    private readonly Style mCrrViewSdlgHeaderYellow;
    private readonly Style mCrrViewSdlgHeaderWhite;
    private readonly Style mCrrViewSdlgHeaderWithSelectionEmphasisGreen;
    private readonly Style mCrrViewSdlgHeaderWithSelectionEmphasisCoral;
    private readonly Style mCrrViewSdlgHeaderWithSelectionEmphasisYellow;
    private readonly Style mCrrViewSdlgHeaderWithSelectionEmphasisWhite;
    private readonly Style mCrrViewSdlgPanelLabelGreen;
    private readonly Style mCrrViewSdlgPanelLabelCoral;
    private readonly Style mCrrViewSdlgPanelLabelYellow;
    private readonly Style mCrrViewSdlgPanelLabelWhite;
    private readonly Style mSdlgLabelOnDisplayGreen;
    private readonly Style mSdlgLabelOnDisplayCoral;
    private readonly Style mSdlgLabelOnDisplayYellow;
    private readonly Style mSdlgLabelOnDisplayWhite;
    private readonly Style mCrrViewMenuColorPickAreaGreen;
    private readonly Style mCrrViewMenuColorPickAreaCoral;
    private readonly Style mCrrViewMenuColorPickAreaYellow;
    private readonly Style mCrrViewMenuColorPickAreaWhite;
    private readonly Style mCrrViewMenuGroupLabelGreen;
    private readonly Style mCrrViewMenuGroupLabelCoral;
    private readonly Style mCrrViewMenuGroupLabelYellow;
    private readonly Style mCrrViewMenuGroupLabelWhite;
    private readonly Style mFdbWithEmphasisRdbCrrFieldGreen;
    private readonly Style mFdbWithEmphasisRdbCrrFieldCoral;
    private readonly Style mFdbWithEmphasisRdbCrrFieldYellow;
    private readonly Style mFdbWithEmphasisRdbCrrFieldWhite;

    /// <summary>
    /// Builds the styles, takes the settings from displayContext, runs Calculate and registers for
    /// events, in that order. displayContext is first dereferenced only after every style has been
    /// built, so a null context fails at that point, before any event registration.
    /// </summary>
    public StyleManager(EramDisplayContext displayContext)
    {
        // The Style constructor shapes used here are: (color, Bcg), (color, Bcg, FontSize),
        // (color, Bcg, modifiers) and (color, Bcg, modifiers, FontSize) for single-color styles;
        // (color, color, Bcg, Bcg) and (color, color, Bcg, Bcg, FontSize) for two-color ones; and
        // a seven-argument form whose sixth argument can take a modifier list. Modifier lists are
        // written as collection expressions such as [BcgModifier.Dwell].
        PairedPrimaryTargetSymbols = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.PrimaryTarget);
        UnpairedPrimaryTargetSymbols = new Style(EramColor.Yellow, Bcg.UnpairedTarget, FontSize.PrimaryTarget);
        SpiBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.SpiBeaconTarget);
        MciBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.MciBeaconTarget);
        VfrBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.VfrBeaconTarget);
        UnpairedMciAlertIneligibleBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget,
            FontSize.UnpairedMciAlertIneligibleBeaconTarget);
        PairedBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.PairedBeaconTarget);
        ReducedSeparationBeaconTargetSymbol = new Style(EramColor.Yellow, Bcg.PairedTarget, FontSize.ReducedSeparationBeaconTarget);
        PairedPrimaryTargetHistories = new Style(EramColor.Yellow, Bcg.PairedHistory, FontSize.Derived);
        BeaconTargetHistories = new Style(EramColor.Yellow, Bcg.PairedHistory, FontSize.Derived);
        UnpairedPrimaryTargetHistories = new Style(EramColor.Yellow, Bcg.UnpairedHistory, FontSize.Derived);
        NotReceivingRadarMessage = new Style(EramColor.SystemRed, Bcg.SystemBrightness, FontSize.Banner);
        Ldbs = new Style(EramColor.Yellow, Bcg.Ldb, FontSize.Ldb);
        LdbsWithDwell = new Style(EramColor.Yellow, Bcg.Ldb, [BcgModifier.Dwell], FontSize.Ldb);
        LdbEmphasisBox = new Style(EramColor.Yellow, Bcg.Ldb, [BcgModifier.Dwell]);
        LdbsWithBeaconCodeSelection = new Style(EramColor.Yellow, Bcg.Ldb, [BcgModifier.Sldb], FontSize.Ldb);
        LdbsWithBeaconSelectionWithDwell = new Style(EramColor.Yellow, Bcg.Ldb, [BcgModifier.Sldb, BcgModifier.Dwell], FontSize.Ldb);
        LdbEmphasisBoxWithBeaconSelection = new Style(EramColor.Yellow, Bcg.Ldb, [BcgModifier.Sldb, BcgModifier.Dwell]);
        StandardSeparationDri = new Style(EramColor.Yellow, Bcg.Fdb);
        ReducedSeparationDri = new Style(EramColor.Yellow, Bcg.Fdb);
        // The first color and first Bcg are null, so only the second color, DarkBlue, and the
        // second Bcg, Bcg.Background, are set.
        SituationDisplayBackground = new Style(null, EramColor.DarkBlue, null, Bcg.Background);
        RouteDisplayFlightPlanPositionSymbol = new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Four);
        RouteDisplayLineSegments = new Style(EramColor.Yellow, Bcg.Fdb);
        RouteDisplayAircraftIdentification = new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Three);
        RouteDisplayTruncationSymbol = new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Four);
        RouteDisplayTerminationSymbol = new Style(EramColor.Yellow, Bcg.Fdb);
        CursorSelectionEmphasis = new Style(EramColor.White, Bcg.Cursor);
        MoveFrameOutline = new Style(EramColor.White, Bcg.Cursor);
        EditorInputAreaCursor = new Style(EramColor.White, Bcg.PairedTarget, FontSize.Two);
        // Five-argument two-color form: White and Gray, then Bcg.Derived and Bcg.Button, then
        // FontSize.Two.
        BeaconCodeViewMenuTitleSuppressionPickAreaOpaque = new Style(EramColor.White, EramColor.Gray, Bcg.Derived,
            Bcg.Button, FontSize.Two);
        // Seven-argument form: the null second Bcg is followed by two more nulls that leave the
        // fifth and sixth arguments empty, so FontSize.Two lands in the seventh position.
        BeaconCodeViewMenuTitleSuppressionPickAreaTransparent = new Style(EramColor.White, EramColor.Black,
            Bcg.Derived, null, null, null, FontSize.Two);
        BeaconCodeViewBorder = new Style(EramColor.White, Bcg.Border);
        BeaconCodeViewBodyEntry = new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        BeaconCodeViewBodyEntryWithEmphasis = new Style(EramColor.Black, EramColor.White, null, Bcg.Derived, null, null, FontSize.Derived);
        BeaconCodeViewScrollBarsEmphasized = new Style(EramColor.White, Bcg.Derived);
        BeaconCodeViewScrollBarsDeemphasized = new Style(EramColor.Gray, Bcg.Derived);
        BeaconCodeViewCursorSelectionEmphasis = new Style(EramColor.White, Bcg.Cursor);
        BeaconCodeViewPopupDeletePickArea = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewPopupDeletePickAreaOutline = new Style(EramColor.White, Bcg.Border);
        BeaconCodeViewPopupInputTitleClosePickAreas = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button,
            FontSize.Two);
        BeaconCodeViewPopupInputText = new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        BeaconCodeViewPopupInputErrorText = new Style(EramColor.Yellow, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        BeaconCodeViewPopupInputBorder = new Style(EramColor.White, Bcg.Border);
        
        BeaconCodeViewMenuTitleClosePickAreas = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewMenuOpaquePickAreaSemiTransparent = new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        BeaconCodeViewMenuOpaquePickAreaOpaque = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewMenuBorderPickAreaEmphasized = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewMenuBorderPickAreaDeemphasized = new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas = new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewMenuSortPickAreaEmphasized = new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        BeaconCodeViewMenuSortPickAreaDeemphasized = new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        BeaconCodeViewMenuOutlines = new Style(EramColor.White, Bcg.Border);
        AltitudeLimitsMenuBorder = new Style(EramColor.White, Bcg.Border);
        AltitudeLimitsMenuBackground = new Style(null, EramColor.Gray, null, Bcg.Toolbar);
        BeaconRadarTargetAltitudeLimitsLabel = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        BeaconRadarTargetAltitudeLimitsSettingButtonText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        BeaconRadarTargetAltitudeLimitsSettingButtonBorder = new Style(EramColor.White, Bcg.Border);
        BeaconRadarTargetAltitudeLimitsSettingInputText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        BeaconRadarTargetAltitudeLimitsSettingInputBorder = new Style(EramColor.White, Bcg.Border);
        BeaconRadarTargetAltitudeLimitsSettingInputError = new Style(EramColor.Yellow, Bcg.Text, FontSize.Toolbar);
        LdbAltitudeLimitsLabel = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        LdbAltitudeLimitsSettingButtonText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        LdbAltitudeLimitsSettingButtonBorder = new Style(EramColor.White, Bcg.Border);
        LdbAltitudeLimitsSettingInputText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        LdbAltitudeLimitsSettingInputBorder = new Style(EramColor.White, Bcg.Border);
        LdbAltitudeLimitsSettingInputError = new Style(EramColor.Yellow, Bcg.Text, FontSize.Toolbar);
        AltitudeLimitsDisplayButtonLabel = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        AltitudeLimitsSettingButtonText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        AltitudeLimitsSettingButtonBorder = new Style(EramColor.White, Bcg.Border);
        AltitudeLimitsSettingInputText = new Style(EramColor.White, Bcg.Text, FontSize.Toolbar);
        AltitudeLimitsSettingInputBorder = new Style(EramColor.White, Bcg.Border);
        AltitudeLimitsSettingInputError = new Style(EramColor.Yellow, Bcg.Text, FontSize.Toolbar);
        NexradLowIntensity = new Style(EramColor.NexradBlue, Bcg.Nexrad);
        NexradMediumIntensity = new Style(EramColor.NexradCyan, Bcg.Nexrad);
        NexradHighIntensity = new Style(EramColor.NexradCyan, Bcg.Nexrad);

        // The selectable Hsf/Lia indicator is Yellow and the non-selectable Hsf indicator is Gray;
        // both use Bcg.Fdb and FontSize.Fdb.
        FdbDataSelectableHsfIndicatorLiaIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Fdb);
        FdbHsfIdicatorNotSelectable =
            new Style(EramColor.Gray, Bcg.Fdb, FontSize.Fdb);
        // The Vri indicator and the 4th-line data both pair BcgModifier.Line4 with FontSize.Line4,
        // and CdbVri uses the same pair.
        FdbVriIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Line4], FontSize.Line4);
        FdbFieldA =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Fdb);
        // Field A selection emphasis leaves the first color and first Bcg null and places Yellow
        // and Bcg.Fdb in the second slots. It uses the seven-argument form so that FontSize.Fdb
        // can follow.
        FdbFieldADataBlockSelectionEmphasis = new Style(null, EramColor.Yellow, null, Bcg.Fdb, null, null, FontSize.Fdb);
        FdbLeaderLinesVelocityVector =
            new Style(EramColor.Yellow, Bcg.Fdb);
        // The four track symbol styles differ only in their FontSize member: FlatTrackSymbol,
        // FreeTrackSymbol, CoastTrackSymbol or HoldTrackSymbol.
        FdbFlatTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.FlatTrackSymbol);
        FdbFreeTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.FreeTrackSymbol);
        FdbCoastTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.CoastTrackSymbol);
        FdbHoldTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.HoldTrackSymbol);
        Fdb4thLineData =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Line4], FontSize.Line4);
        // Point-out indicators pair BcgModifier.Portal with FontSize.Portal; P is Yellow and A is
        // White.
        FdbPointOutIndicatorP =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Portal], FontSize.Portal);
        FdbPointOutIndicatorA =
            new Style(EramColor.White, Bcg.Fdb, [BcgModifier.Portal], FontSize.Portal);
        FdbNotYourControlIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Fdb);
        // Manual on-frequency and its emphasis counterpart are the only styles built on
        // Bcg.OnFreq, both in Green.
        FdbManualOnFrequency =
            new Style(EramColor.Green, Bcg.OnFreq, FontSize.Fdb);
        // The non-Rvsm indicator is Coral with BcgModifier.C24 and no FontSize.
        FdbNonRvsmIndicator =
            new Style(EramColor.Coral, Bcg.Fdb, [BcgModifier.C24]);
        // The portal fence is Gray on Bcg.Fence, with no FontSize.
        FdbPortalFence =
            new Style(EramColor.Gray, Bcg.Fence);

        // The SatComm indicator is White on Bcg.SatComm with FontSize.Fdb.
        FdbSatCommIndicator =
            new Style(EramColor.White, Bcg.SatComm, FontSize.Fdb);

        // These four are read only through FdbRdbCrrField. All use Bcg.Derived and FontSize.Rdb
        // and differ only in color.
        mFdbRdbCrrFieldGreen =
            new Style(EramColor.Green, Bcg.Derived, FontSize.Rdb);
        mFdbRdbCrrFieldCoral =
            new Style(EramColor.Coral, Bcg.Derived, FontSize.Rdb);
        mFdbRdbCrrFieldYellow =
            new Style(EramColor.Yellow, Bcg.Derived, FontSize.Rdb);
        mFdbRdbCrrFieldWhite =
            new Style(EramColor.White, Bcg.Derived, FontSize.Rdb);
        CrrViewMenuTitleSuppressionPickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        CrrViewMenuTitleSuppressionPickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CrrViewMoveFrame =
            new Style(EramColor.White, Bcg.Cursor);
        CrrViewBorder =
            new Style(EramColor.White, Bcg.Border);
        // These four are read only through CrrViewSdlgHeader.
        mCrrViewSdlgHeaderGreen =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderCoral =
            new Style(EramColor.Coral, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderYellow =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderWhite =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        // These four are read only through CrrViewSdlgHeaderWithSelectionEmphasis.
        mCrrViewSdlgHeaderWithSelectionEmphasisGreen =
            new Style(EramColor.Black, EramColor.Green, null, Bcg.Derived, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderWithSelectionEmphasisCoral =
            new Style(EramColor.Black, EramColor.Coral, null, Bcg.Derived, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderWithSelectionEmphasisYellow =
            new Style(EramColor.Black, EramColor.Yellow, null, Bcg.Derived, null, null, FontSize.Derived);
        mCrrViewSdlgHeaderWithSelectionEmphasisWhite =
            new Style(EramColor.Black, EramColor.White, null, Bcg.Derived, null, null, FontSize.Derived);
        CrrViewFlightEntry =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        CrrViewFlightEntryWithSelectionEmphasis =
            new Style(EramColor.Black, EramColor.White, null, Bcg.Derived, null, null, FontSize.Derived);
        CrrViewSdlgPanelOutline =
            new Style(EramColor.White, Bcg.Border);
        // These four are read only through CrrViewSdlgPanelLabel.
        mCrrViewSdlgPanelLabelGreen =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgPanelLabelCoral =
            new Style(EramColor.Coral, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgPanelLabelYellow =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        mCrrViewSdlgPanelLabelWhite =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        // These four are read only through SdlgLabelOnDisplay.
        mSdlgLabelOnDisplayGreen =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Three);
        mSdlgLabelOnDisplayCoral =
            new Style(EramColor.Coral, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Three);
        mSdlgLabelOnDisplayYellow =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Three);
        mSdlgLabelOnDisplayWhite =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Three);
        CrrViewScrollBarsEmphasized =
            new Style(EramColor.White, Bcg.Derived);
        CrrViewScrollBarsDeemphasized =
            new Style(EramColor.DarkGray, Bcg.Derived);
        CrrViewCursorSelectionEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        CrrViewMenuTitleClosePickAreas =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewMenuOpaquePickAreaSemiTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        CrrViewMenuOpaquePickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewMenuBorderPickAreaEmphasized =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewMenuBorderPickAreaDeemphasized =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        CrrViewMenuMenuLinesFontSizeBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewMenuListPickAreaEmphasized =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewMenuListPickAreaDeemphasized =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        // These four are read only through CrrViewMenuColorPickArea.
        mCrrViewMenuColorPickAreaGreen =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuColorPickAreaCoral =
            new Style(EramColor.Coral, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuColorPickAreaYellow =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuColorPickAreaWhite =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CrrViewMenuRangeColorPickAreaGreen =
            new Style(EramColor.Green, Bcg.Derived);
        CrrViewMenuRangeColorPickAreaCoral =
            new Style(EramColor.Coral, Bcg.Derived);
        CrrViewMenuRangeColorPickAreaWhite =
            new Style(EramColor.White, Bcg.Derived);
        CrrViewMenuRangeColorPickAreaYellow =
            new Style(EramColor.Yellow, Bcg.Derived);
        CrrViewMenuRangeColorPickAreaEmphasisGreen =
            new Style(EramColor.SystemGreen, Bcg.Text);
        CrrViewMenuRangeColorPickAreaEmphasisCoral =
            new Style(EramColor.BrightCoral, Bcg.Text);
        CrrViewMenuRangeColorPickAreaEmphasisWhite =
            new Style(EramColor.SystemWhite, Bcg.Text);
        CrrViewMenuRangeColorPickAreaEmphasisYellow =
            new Style(EramColor.SystemYellow, Bcg.Text);
        // These four are read only through CrrViewMenuGroupLabel.
        mCrrViewMenuGroupLabelGreen =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuGroupLabelCoral =
            new Style(EramColor.Coral, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuGroupLabelYellow =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        mCrrViewMenuGroupLabelWhite =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CrrViewMenuOutlines =
            new Style(EramColor.White, Bcg.Border);
        CrrViewDeleteEntryPopup =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewDeleteEntryPopupOutline =
            new Style(EramColor.White, Bcg.Border);
        CrrViewDeleteAllPopup =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewDeleteAllPopupOutline =
            new Style(EramColor.White, Bcg.Border);
        CrrViewDeleteGroupPopup =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CrrViewDeleteGroupPopupOutline =
            new Style(EramColor.White, Bcg.Border);

        // Each statement from here to FdbWithEmphasisPortalFence repeats its plain Fdb
        // counterpart's arguments with BcgModifier.Dwell added to the modifier list.
        FdbWithEmphasisDataSelectableHsfIndicatorLiaIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        FdbWithEmphasisHsfIdicatorNotSelectable =
            new Style(EramColor.Gray, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        FdbWithEmphasisVriIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell, BcgModifier.Line4], FontSize.Line4);
        FdbWithEmphasisFieldA =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        // The sixth argument carries [BcgModifier.Dwell]. This style and
        // CdbWithEmphasisFieldAWithSelectionEmphasis are the only places where the seven-argument
        // form is given a modifier list.
        FdbWithEmphasisFieldADataBlockSelectionEmphasis = new Style(null, EramColor.Yellow, null, Bcg.Fdb, null, [BcgModifier.Dwell], FontSize.Fdb);
        FdbWithEmphasisLeaderLinesVelocityVector =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell]);
        FdbWithEmphasisFlatTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.FlatTrackSymbol);
        FdbWithEmphasisFreeTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.FreeTrackSymbol);
        FdbWithEmphasisCoastTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.CoastTrackSymbol);
        FdbWithEmphasisHoldTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.HoldTrackSymbol);
        FdbWithEmphasis4thLineData =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Line4, BcgModifier.Dwell], FontSize.Line4);
        FdbWithEmphasisPointOutIndicatorP =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Portal, BcgModifier.Dwell], FontSize.Portal);
        FdbWithEmphasisPointOutIndicatorA =
            new Style(EramColor.White, Bcg.Fdb, [BcgModifier.Portal, BcgModifier.Dwell], FontSize.Portal);
        FdbWithEmphasisNotYourControlIndicator =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        FdbWithEmphasisManualOnFrequency =
            new Style(EramColor.Green, Bcg.OnFreq, [BcgModifier.Dwell], FontSize.Fdb);
        FdbWithEmphasisNonRvsmIndicator =
            new Style(EramColor.Coral, Bcg.Fdb, [BcgModifier.Dwell, BcgModifier.C24]);
        FdbWithEmphasisPortalFence =
            new Style(EramColor.Gray, Bcg.Fence, [BcgModifier.Dwell]);

        // These four are read only through FdbWithEmphasisRdbCrrField, and match the plain Rdb
        // fields plus Dwell.
        mFdbWithEmphasisRdbCrrFieldGreen =
            new Style(EramColor.Green, Bcg.Derived, [BcgModifier.Dwell], FontSize.Rdb);
        mFdbWithEmphasisRdbCrrFieldCoral =
            new Style(EramColor.Coral, Bcg.Derived, [BcgModifier.Dwell], FontSize.Rdb);
        mFdbWithEmphasisRdbCrrFieldYellow =
            new Style(EramColor.Yellow, Bcg.Derived, [BcgModifier.Dwell], FontSize.Rdb);
        mFdbWithEmphasisRdbCrrFieldWhite =
            new Style(EramColor.White, Bcg.Derived, [BcgModifier.Dwell], FontSize.Rdb);

        FdbEmphasisBox =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell]);
        Cdb =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Fdb);
        CdbVri =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Line4], FontSize.Line4);
        CdbFieldA =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Fdb);
        CdbFieldAWithSelectionEmphasis =
            new Style(null, EramColor.Yellow, null, Bcg.Fdb, null, null, FontSize.Fdb);
        CdbLeaderLinesVelocityVector =
            new Style(EramColor.Yellow, Bcg.Fdb);
        CdbTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.CdbTrackSymbol);
        CdbWithEmphasis =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        CdbWithEmphasisVri =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Line4, BcgModifier.Dwell], FontSize.Line4);
        CdbWithEmphasisFieldA =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.Fdb);
        CdbWithEmphasisFieldAWithSelectionEmphasis =
            new Style(null, EramColor.Yellow, null, Bcg.Fdb, null, [BcgModifier.Dwell], FontSize.Fdb);
        CdbWithEmphasisLeaderLinesVelocityVector =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell]);
        CdbWithEmphasisTrackSymbols =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell], FontSize.CdbTrackSymbol);
        CdbEmphasisBox =
            new Style(EramColor.Yellow, Bcg.Fdb, [BcgModifier.Dwell]);
        AltimeterSettingsViewMenuTitleSuppressionPickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewMenuTitleSuppressionPickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        AltimeterSettingsViewBorder =
            new Style(EramColor.White, Bcg.Border);
        AltimeterSettingsViewTearOffNotTornOff =
            new Style(null, EramColor.Gold, null, Bcg.Derived);
        AltimeterSettingsViewTearOffTornOff =
            new Style(null, EramColor.Gray, null, Bcg.Derived);
        AltimeterSettingsViewEntry =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        AltimeterSettingsViewEntrySelected =
            new Style(EramColor.Black, EramColor.White, null, Bcg.Derived, null, null, FontSize.Derived);
        AltimeterSettingsViewScrollBarsEmphasized =
            new Style(EramColor.White, Bcg.Derived);
        AltimeterSettingsViewScrollBarsDeemphasized =
            new Style(EramColor.Gray, Bcg.Derived);
        AltimeterSettingsViewCursorSelection =
            new Style(EramColor.White, Bcg.Cursor);
        AltimeterSettingsViewPopupDelete =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewTimeAttention =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        AltimeterSettingsViewBelow2992Attention =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        AltimeterSettingsViewPopupDeleteOutline =
            new Style(EramColor.White, Bcg.Border);
        AltimeterSettingsViewMenuClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewMenuOpaquePickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        AltimeterSettingsViewMenuOpaquePickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewMenuBorderTearoffPickAreasEmphasized =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewMenuBorderTearoffPickAreasDeemphasized =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        AltimeterSettingsViewMenuTemplatePickArea =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        AltimeterSettingsViewMenuOutline =
            new Style(EramColor.White, Bcg.Border);
        WeatherStationReportViewMenuTitleSuppressionPickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        WeatherStationReportViewMenuTitleSuppressionPickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        WeatherStationReportViewBorder =
            new Style(EramColor.White, Bcg.Border);
        WeatherStationReportTearOffNotTornOff =
            new Style(null, EramColor.Gold, null, Bcg.Derived);
        WeatherStationReportTearOffTornOff =
            new Style(null, EramColor.Gray, null, Bcg.Derived);
        WeatherStationReportViewEntry =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        WeatherStationReportViewEntryEmphasized =
            new Style(EramColor.Black, EramColor.White, null, Bcg.Derived, null, null, FontSize.Derived);
        WeatherStationReportViewScollBarsEmphasized =
            new Style(EramColor.White, Bcg.Derived);
        WeatherStationReportViewScollBarsDeemphasized =
            new Style(EramColor.Gray, Bcg.Derived);
        WeatherStationReportViewTimeAttention =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        WeatherStationReportViewCursorEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        WeatherStationReportViewPopUpDelete =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        WeatherStationReportViewPopUpDeleteOutline =
            new Style(EramColor.White, Bcg.Border);
        WeatherStationReportViewPopUpInputTitleClosePickAreas =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        WeatherStationReportViewPopUpInputBoxInput =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        WeatherStationReportViewPopUpInputBoxError =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        WeatherStationReportViewPopUpInputBorder =
            new Style(EramColor.White, Bcg.Border);
        WeatherStationReportViewMenuTitleClosePickAreas =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        WeatherStationReportViewMenuOpaquePickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        WeatherStationReportViewMenuOpaquePickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        WeatherStationReportViewMenuPickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        WeatherStationReportViewMenuPickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        WeatherStationReportViewMenuLinesFontBrightnessPickAreas =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        WeatherStationReportViewMenuBorder =
            new Style(EramColor.White, Bcg.Border);
        McaFeedbackAreaCheckMark =
            new Style(EramColor.Green, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        McaFeedbackAreaXMark =
            new Style(EramColor.Red, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        McaViewPreviewAreaFeedbackAreaText =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        McaViewPreviewAreaFeedbackAreaSeparatorLine =
            new Style(EramColor.White, Bcg.Border);
        McaViewOverstrikeCursorSymbol =
            new Style(EramColor.White, Bcg.PairedTarget, FontSize.Derived);
        McaViewInsertCursorSymbol =
            new Style(EramColor.White, Bcg.PairedTarget, FontSize.Derived);
        McaViewBorder =
            new Style(EramColor.White, Bcg.Border);
        McaViewMoveFrame =
            new Style(EramColor.White, Bcg.Cursor);
        McaViewScrollBarsEmphasized =
            new Style(EramColor.White, Bcg.Derived);
        McaViewScrollBarsDeemphasized =
            new Style(EramColor.DarkGray, Bcg.Derived);
        McaViewCursorEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        McaViewMenuBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        McaViewMenuFontSizePickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        McaViewMenuPaLinesPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        McaViewMenuWidthPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        McaViewMenuClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        McaViewMenuTitle =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        ResponseAreaViewBody =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        ResponseAreaViewBorder =
            new Style(EramColor.White, Bcg.Border);
        ResponseAreaMoveFrame =
            new Style(EramColor.White, Bcg.Cursor);
        ResponseAreaViewScrollBarsEmphasized =
            new Style(EramColor.White, Bcg.Derived);
        ResponseAreaViewScrollBarsDeemphasized =
            new Style(EramColor.Gray, Bcg.Derived);
        ResponseAreaViewMenuBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        ResponseAreaViewMenuFontSizePickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        ResponseAreaViewMenuWidthPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        ResponseAreaViewMenuClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        ResponseAreaViewMenuClearPickArea =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        ResponseAreaViewMenuTitle =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewBody =
            new Style(null, EramColor.Black, null, null);
        CheckListViewBorder =
            new Style(EramColor.White, Bcg.Border);
        CheckListViewHeaderOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        CheckListViewMenuPickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        CheckListViewSuppressionPickAreaOpaque =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Button, FontSize.Two);
        CheckListViewHeaderTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CheckListViewMenuPickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CheckListViewSuppressionPickAreaTransparent =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Two);
        CheckListViewEntryActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Derived, Bcg.Derived, FontSize.Derived);
        CheckListViewEntryInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null, null, null, FontSize.Derived);
        CheckListViewScrollPickAreasEmphasized =
            new Style(EramColor.White, EramColor.Black, Bcg.Derived, null);
        CheckListViewScrollPickAreasDeemphasized =
            new Style(EramColor.Gray, EramColor.Black, Bcg.Derived, null);
        CheckListViewMoveFrame =
            new Style(EramColor.White, Bcg.Cursor);
        CheckListViewMenuBorderPickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuBorderPickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        CheckListViewMenuBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuHighlightBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuFontSizePickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuLinesPickAreaSelectable =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuOpaquePickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuOpaquePickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        CheckListViewMenuClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuTitle =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        CheckListViewMenuCursorEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        TimeViewBody =
            new Style(EramColor.White, EramColor.DarkBlue, Bcg.Derived, Bcg.Background, FontSize.Derived);
        TimeViewBorder =
            new Style(EramColor.White, Bcg.Border);
        TimeViewMoveOutline =
            new Style(EramColor.White, Bcg.Cursor);
        TimeViewMenuBorderPickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuBorderPickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        TimeViewMenuBrightnessPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuFontSizePickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuOpaquePickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuOpaquePickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        TimeViewMenuClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuTitle =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        TimeViewMenuCursorEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        ButtonControlPickAreaEligibleMoveIneligibleCopy =
            new Style(null, EramColor.BrightGold, null, Bcg.Button);
        ButtonControlPickAreaEligibleCopyIneligibleMove =
            new Style(null, EramColor.BrightGold, null, Bcg.Button);
        ButtonControlPickAreaIneligibleCopyIneligibleMove =
            new Style(null, EramColor.Gray, null, Bcg.Button);
        ButtonControlPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        ButtonExpansionOutline =
            new Style(EramColor.Yellow, Bcg.Border);
        ButtonMoveFrame =
            new Style(EramColor.White, Bcg.Cursor);
        CommandButtonActiveOutline =
            new Style(EramColor.White, Bcg.Cursor);
        CommandButtonPickAreaWithEmphasisActive =
            new Style(EramColor.White, EramColor.BurntCoral, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        CommandButtonPickAreaWithEmphasis =
            new Style(EramColor.White, EramColor.Teal, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        CommandButtonPickAreaWithoutEmphasis =
            new Style(EramColor.Gray, EramColor.Teal, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        CommandButtonPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        ToolbarCursorSelectionEmphasisBox =
            new Style(EramColor.White, Bcg.Cursor);
        DeletionX =
            new Style(EramColor.White, Bcg.Border);
        HorizontalToolbar =
            new Style(null, EramColor.Gray, null, Bcg.Toolbar);
        HorizontalToolbarMoveDownPickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        HorizontalToolbarMoveDownPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        HorizontalToolbarMoveUpPickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        HorizontalToolbarMoveUpPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        IncDecButtonPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        IncDecButtonPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        IncDecAutoRepeatButtonPickArea =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        IncDecAutoRepeatButtonPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);
        MenuButtonPickAreaActive =
            new Style(EramColor.White, EramColor.BurntCoral, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        MenuButtonPickAreaInactive =
            new Style(EramColor.White, EramColor.Blue, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        MenuButtonPickAreaInactiveDeemphasis =
            new Style(EramColor.Gray, EramColor.Blue, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        MenuButtonPickAreaBorder =
            new Style(EramColor.White, Bcg.Border);

        PressHoldButtonPickAreaActive =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        PressHoldButtonCutCornerActive =
            new Style(null, EramColor.Black, null, null);
        PressHoldButtonPickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        PressHoldButtonCutCornerInactive =
            new Style(null, EramColor.Gray, null, Bcg.Button);
        PressHoldButtonBorder =
            new Style(EramColor.White, Bcg.Border);
        StatusViewDisplayButtonInactiveNoUnacknowledged =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Toolbar);
        ToggleButtonPickAreaActiveSelectable =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        ToggleButtonPickAreaActiveNotSelectable =
            new Style(EramColor.LightGray, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        ToggleButtonPickAreaInactive =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Toolbar);
        ToggleButtonBorder =
            new Style(EramColor.White, Bcg.Border);
        Toolbar =
            new Style(null, EramColor.Gray, null, Bcg.Toolbar);
        ToolbarInteriorBorder =
            new Style(EramColor.White, Bcg.ToolbarBorder);
        ToolbarSelectionEmphasis =
            new Style(EramColor.Green, Bcg.Cursor);
        ToolbarFontSizeButtonPickAreaDeemphasized =
            new Style(EramColor.Gray, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        ToolbarFontSizeButtonPickAreaEmphasized =
            new Style(EramColor.White, EramColor.IncDecGreen, Bcg.Text, Bcg.Button, FontSize.Toolbar);
        PointOutAcknowledgePopUpTitle =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        PointOutAcknowledgePopUpClosePickArea =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        PointOutAcknowledgePopUpClosePickAreaCursorEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        PointOutAcknowledgePopUpBodyBorder =
            new Style(EramColor.White, Bcg.Border);
        PointOutAcknowledgePopUpBodyWithInitiatorEmphasis =
            new Style(EramColor.Yellow, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        // The cursor-selection variants keep each role's text color, drop the Black background and
        // FontSize, and add BcgModifier.Dwell on Bcg.Text.
        PointOutAcknowledgePopUpBodyWithInitiatorCursorSelectionEmphasis =
            new Style(EramColor.Yellow, Bcg.Text, [BcgModifier.Dwell]);
        PointOutAcknowledgePopUpBodyWithReceiverEmphasis =
            new Style(EramColor.Cyan, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        PointOutAcknowledgePopUpBodyWithReceiverCursorSelectionEmphasis =
            new Style(EramColor.Cyan, Bcg.Text, [BcgModifier.Dwell]);
        PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        PointOutAcknowledgePopUpBodyWithAcknowledgedCursorSelectionEmphasis =
            new Style(EramColor.White, Bcg.Text, [BcgModifier.Dwell]);
        FdbMenuCursorSelectionEmphasis =
            new Style(EramColor.White, Bcg.Cursor);
        FdbMenuPickAreaBackground =
            new Style(EramColor.White, EramColor.Gray, Bcg.Text, Bcg.Button, FontSize.Two);
        FdbMenuScrollDownDeemphasized =
            new Style(EramColor.Gray, Bcg.Text);
        FdbMenuInvalid =
            new Style(EramColor.LightGray, Bcg.Text, FontSize.Two);
        FdbMenuScrollDownEmphasized =
            new Style(EramColor.White, Bcg.Text);
        FdbMenuCurrentValue =
            new Style(EramColor.White, EramColor.Black, Bcg.Text, null, null, null, FontSize.Two);
        FdbMenuInputError =
            new Style(EramColor.Yellow, Bcg.Text, FontSize.Two);
        FdbMenuEmphasisBackground =
            new Style(null, EramColor.BurntCoral, null, Bcg.Button);
        FdbMenuOutlines =
            new Style(EramColor.White, Bcg.Border);
        GroundDataBlocks =
            new Style(EramColor.Yellow, Bcg.Fdb, FontSize.Zero);
        GroundTargets =
            new Style(EramColor.White, Bcg.PairedTarget);
        GroundHeavyTargets =
            new Style(EramColor.Cyan, Bcg.PairedTarget);
        ScopeMarkerWaypoints =
            new Style(EramColor.Green, Bcg.Text);
        ScopeMarkerLocations =
            new Style(EramColor.Green, Bcg.Cursor);
        ScopeMarkerCenterlines =
            new Style(EramColor.White, Bcg.Text);
        // The settings must be stored before Calculate runs, because Calculate hands
        // mDisplaySettings to each Style.Calculate. Running it earlier would pass the field's
        // default value instead.
        mDisplaySettings = displayContext.Settings;
        // This is the first Calculate pass; without it, no Style.Calculate call would happen until
        // the first StylesCalculationRequested event reached the manager.
        Calculate();
        // Registration comes last, after the first Calculate, so the bus cannot route a
        // StylesCalculationRequested here before the styles have been calculated once. It uses the
        // context's event scope.
        EventBus.Register(this, displayContext.EventScope);
    }

    /// <summary>
    /// Handler for StylesCalculationRequested; the event's content is unused, hence the discard
    /// name. It recalculates first and publishes second, so a redraw triggered by the publish sees
    /// the new style values.
    /// </summary>
    public void HandleEvent(StylesCalculationRequested _)
    {
        Calculate();
        // Publishes on mDisplaySettings.EventScope and reuses the shared
        // DisplayUpdateRequested.Instance rather than creating an event object per request.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, mDisplaySettings.EventScope);
    }

    /// <summary>
    /// Recalculates the Style values held in this instance's fields by reflection rather than from
    /// a hand-written list. A newly added Style field or get-only auto-property is therefore
    /// included with no change here, while static fields and computed properties without a backing
    /// field are not.
    /// </summary>
    public void Calculate()
    {
        // Instance limits the search to per-object fields, and NonPublic reaches both the private
        // m-fields and the hidden fields behind each get-only auto-property; the class declares no
        // public fields. GetFields does not promise an order, so a Style.Calculate call must not
        // depend on another style being calculated first. Reflection runs on every call, so its
        // cost grows with the number of fields.
        foreach (var style in GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                     .Select(p => p.GetValue(this))
                     .Where(p => p is Style)
                     .Cast<Style>())
        {
            // Values are filtered with an `is Style` test before the cast, so null values and
            // fields of other types are skipped and the Cast cannot throw. Each remaining style
            // receives the same settings object.
            style.Calculate(mDisplaySettings);
        }
    }

    /// <summary>
    /// Builds a new White style on the caller's Bcg and calculates it at once. The result is not
    /// kept in any field, so later Calculate passes and StylesCalculationRequested events never
    /// reach it; its only Style.Calculate call is the one made here.
    /// </summary>
    public Style GeomapLines(Bcg bcg)
    {
        var result = new Style(EramColor.White, bcg);
        result.Calculate(mDisplaySettings);
        return result;
    }

    /// <summary>
    /// Same construction as GeomapLines: a fresh White style on the given Bcg for each call,
    /// calculated once here and then left untracked.
    /// </summary>
    public Style GeomapText(Bcg bcg)
    {
        var result = new Style(EramColor.White, bcg);
        result.Calculate(mDisplaySettings);
        return result;
    }

    /// <summary>
    /// Likewise, every call allocates and calculates a new Style, so a caller that asks for one per
    /// feature or per redraw creates that many objects.
    /// </summary>
    public Style GeomapSymbols(Bcg bcg)
    {
        var result = new Style(EramColor.White, bcg);
        result.Calculate(mDisplaySettings);
        return result;
    }
}
