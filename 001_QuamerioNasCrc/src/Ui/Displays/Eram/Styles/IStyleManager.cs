/*
 * Declares every Style the display reads, with one member per element and state. It covers target
 * symbols and histories, Ldb, Fdb and Cdb data blocks, lists and their menus, popups, toolbars,
 * buttons, geomaps and Nexrad. Most members are get-only properties, so callers can read a Style
 * but cannot replace it through this interface. A few members are methods that take a CrrColor or
 * a Bcg, so one member serves a whole family of values. Calculate is the only member with no
 * result; what it changes in the other members' results is up to the implementation.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Styles
{
    /// <summary>
    /// The style manager manages the style of all view elements.
    /// </summary>
    public interface IStyleManager
    {
        /// <summary>
        /// Each target symbol case has its own member, so a caller picks the Style from the
        /// target's pairing and beacon state. None of these members has a default body, so adding a
        /// case means adding a member here and in every implementation.
        /// </summary>
        Style PairedPrimaryTargetSymbols { get; }

        Style UnpairedPrimaryTargetSymbols { get; }

        Style SpiBeaconTargetSymbol { get; }

        Style MciBeaconTargetSymbol { get; }

        Style VfrBeaconTargetSymbol { get; }

        Style UnpairedMciAlertIneligibleBeaconTargetSymbol { get; }

        Style PairedBeaconTargetSymbol { get; }

        Style ReducedSeparationBeaconTargetSymbol { get; }

        /// <summary>
        /// Histories are split three ways: paired primary, unpaired primary and beacon. That is
        /// coarser than the symbols above, which also separate the SPI, MCI, VFR, paired and
        /// reduced-separation beacon cases.
        /// </summary>
        Style PairedPrimaryTargetHistories { get; }

        Style BeaconTargetHistories { get; }

        Style UnpairedPrimaryTargetHistories { get; }

        Style NotReceivingRadarMessage { get; }

        /// <summary>
        /// The Ldb Styles come as a base, a dwell variant and an emphasis box, and then the same
        /// three for beacon code selection. No member combines two conditions on request, so beacon
        /// selection with dwell is a member of its own.
        /// </summary>
        Style Ldbs { get; }

        Style LdbsWithDwell { get; }

        Style LdbEmphasisBox { get; }

        Style LdbsWithBeaconCodeSelection { get; }

        Style LdbsWithBeaconSelectionWithDwell { get; }

        Style LdbEmphasisBoxWithBeaconSelection { get; }

        /// <summary>
        /// Standard and reduced separation get separate Styles, matching the reduced-separation
        /// split among the beacon target symbols.
        /// </summary>
        Style StandardSeparationDri { get; }

        Style ReducedSeparationDri { get; }

        Style SituationDisplayBackground { get; }

        /// <summary>
        /// Each part of a route display has its own Style: the flight plan position symbol, the
        /// line segments, the identification text, and the truncation and termination ends.
        /// </summary>
        Style RouteDisplayFlightPlanPositionSymbol { get; }

        Style RouteDisplayLineSegments { get; }

        Style RouteDisplayAircraftIdentification { get; }

        Style RouteDisplayTruncationSymbol { get; }

        Style RouteDisplayTerminationSymbol { get; }

        /// <summary>
        /// These are general cursor, move-frame and editor cursor Styles. Several views also have
        /// their own cursor and move-frame members further down, such as
        /// CrrViewCursorSelectionEmphasis and McaViewMoveFrame.
        /// </summary>
        Style CursorSelectionEmphasis { get; }

        Style MoveFrameOutline { get; }

        Style EditorInputAreaCursor { get; }

        /// <summary>
        /// This is the opaque half of a pair; its counterpart is
        /// BeaconCodeViewMenuTitleSuppressionPickAreaTransparent, much further down. The Crr,
        /// altimeter and weather report views split the same way.
        /// </summary>
        Style BeaconCodeViewMenuTitleSuppressionPickAreaOpaque { get; }

        Style BeaconCodeViewBorder { get; }

        Style BeaconCodeViewBodyEntry { get; }

        Style AltitudeLimitsMenuBorder { get; }

        Style AltitudeLimitsMenuBackground { get; }

        /// <summary>
        /// The altitude limits Styles form three families with the same shape: beacon and radar
        /// targets, Ldbs, and a plain family. Each family has a label or button text, a button
        /// border, input text, an input border and an input error Style.
        /// </summary>
        Style BeaconRadarTargetAltitudeLimitsLabel { get; }

        Style BeaconRadarTargetAltitudeLimitsSettingButtonText { get; }

        Style BeaconRadarTargetAltitudeLimitsSettingButtonBorder { get; }

        Style BeaconRadarTargetAltitudeLimitsSettingInputText { get; }

        Style BeaconRadarTargetAltitudeLimitsSettingInputBorder { get; }

        Style BeaconRadarTargetAltitudeLimitsSettingInputError { get; }

        Style LdbAltitudeLimitsLabel { get; }

        Style LdbAltitudeLimitsSettingButtonText { get; }

        Style LdbAltitudeLimitsSettingButtonBorder { get; }

        Style LdbAltitudeLimitsSettingInputText { get; }

        Style LdbAltitudeLimitsSettingInputBorder { get; }

        Style LdbAltitudeLimitsSettingInputError { get; }

        /// <summary>
        /// The input text Style for this plain family, AltitudeLimitsSettingInputText, is declared
        /// out of sequence, further down beside the horizontal toolbar move-up members.
        /// </summary>
        Style AltitudeLimitsDisplayButtonLabel { get; }

        Style AltitudeLimitsSettingButtonText { get; }

        Style AltitudeLimitsSettingButtonBorder { get; }

        Style AltitudeLimitsSettingInputBorder { get; }

        Style AltitudeLimitsSettingInputError { get; }

        /// <summary>
        /// There are exactly three Nexrad levels. No member takes a level value, so a caller must
        /// map its data onto low, medium or high before asking for a Style.
        /// </summary>
        Style NexradLowIntensity { get; }

        Style NexradMediumIntensity { get; }

        Style NexradHighIntensity { get; }

        /// <summary>
        /// The 17 Fdb members from here through FdbRdbCrrField are mirrored one for one, in the
        /// same order, by the FdbWithEmphasis members below. A change to one list should be made to
        /// both so the pairs stay matched.
        /// </summary>
        Style FdbDataSelectableHsfIndicatorLiaIndicator { get; }

        Style FdbHsfIdicatorNotSelectable { get; }

        Style FdbVriIndicator { get; }

        Style FdbFieldA { get; }

        Style FdbFieldADataBlockSelectionEmphasis { get; }

        Style FdbLeaderLinesVelocityVector { get; }

        Style FdbFlatTrackSymbols { get; }

        Style FdbFreeTrackSymbols { get; }

        Style FdbCoastTrackSymbols { get; }

        Style FdbHoldTrackSymbols { get; }

        Style Fdb4thLineData { get; }

        Style FdbPointOutIndicatorP { get; }

        Style FdbPointOutIndicatorA { get; }

        Style FdbNotYourControlIndicator { get; }

        Style FdbManualOnFrequency { get; }

        Style FdbPortalFence { get; }

        /// <summary>
        /// This is a method rather than a property, so a single member returns the field's Style
        /// for whatever CrrColor is passed in. Its emphasis twin is FdbWithEmphasisRdbCrrField.
        /// </summary>
        Style FdbRdbCrrField(CrrColor color);

        /// <summary>
        /// The Crr view members mix fixed properties with methods taking a CrrColor; the Sdlg
        /// header comes in a plain form and a selection-emphasis form. More CrrColor methods sit at
        /// the end of the interface.
        /// </summary>
        Style CrrViewMenuTitleSuppressionPickAreaOpaque { get; }

        Style CrrViewMoveFrame { get; }

        Style CrrViewBorder { get; }

        Style CrrViewSdlgHeader(CrrColor color);

        Style CrrViewSdlgHeaderWithSelectionEmphasis(CrrColor color);

        Style CrrViewFlightEntry { get; }

        Style CrrViewFlightEntryWithSelectionEmphasis { get; }

        Style CrrViewCursorSelectionEmphasis { get; }

        /// <summary>
        /// Each of the three delete popups (entry, all and group) has a fill Style and a separate
        /// outline Style.
        /// </summary>
        Style CrrViewDeleteEntryPopup { get; }

        Style CrrViewDeleteEntryPopupOutline { get; }

        Style CrrViewDeleteAllPopup { get; }

        Style CrrViewDeleteAllPopupOutline { get; }

        Style CrrViewDeleteGroupPopup { get; }

        Style CrrViewDeleteGroupPopupOutline { get; }

        Style SdlgLabelOnDisplay(CrrColor color);

        /// <summary>
        /// These are the emphasis twins of the Fdb members that start at
        /// FdbDataSelectableHsfIndicatorLiaIndicator, in the same order. A caller picks the plain
        /// or emphasis set first and then the field. FdbEmphasisBox after them has no plain twin.
        /// </summary>
        Style FdbWithEmphasisDataSelectableHsfIndicatorLiaIndicator { get; }

        Style FdbWithEmphasisHsfIdicatorNotSelectable { get; }

        Style FdbWithEmphasisVriIndicator { get; }

        Style FdbWithEmphasisFieldA { get; }

        Style FdbWithEmphasisFieldADataBlockSelectionEmphasis { get; }

        Style FdbWithEmphasisLeaderLinesVelocityVector { get; }

        Style FdbWithEmphasisFlatTrackSymbols { get; }

        Style FdbWithEmphasisFreeTrackSymbols { get; }

        Style FdbWithEmphasisCoastTrackSymbols { get; }

        Style FdbWithEmphasisHoldTrackSymbols { get; }

        Style FdbWithEmphasis4thLineData { get; }

        Style FdbWithEmphasisPointOutIndicatorP { get; }

        Style FdbWithEmphasisPointOutIndicatorA { get; }

        Style FdbWithEmphasisNotYourControlIndicator { get; }

        Style FdbWithEmphasisManualOnFrequency { get; }

        Style FdbWithEmphasisPortalFence { get; }

        Style FdbWithEmphasisRdbCrrField(CrrColor color);

        Style FdbEmphasisBox { get; }

        /// <summary>
        /// The Cdb members come as six plain Styles, the same six again prefixed CdbWithEmphasis,
        /// and CdbEmphasisBox. This is the Fdb layout applied to a smaller set of fields.
        /// </summary>
        Style Cdb { get; }

        Style CdbVri { get; }

        Style CdbFieldA { get; }

        Style CdbFieldAWithSelectionEmphasis { get; }

        Style CdbLeaderLinesVelocityVector { get; }

        Style CdbTrackSymbols { get; }

        Style CdbWithEmphasis { get; }

        Style CdbWithEmphasisVri { get; }

        Style CdbWithEmphasisFieldA { get; }

        Style CdbWithEmphasisFieldAWithSelectionEmphasis { get; }

        Style CdbWithEmphasisLeaderLinesVelocityVector { get; }

        Style CdbWithEmphasisTrackSymbols { get; }

        Style CdbEmphasisBox { get; }

        /// <summary>
        /// The altimeter view has two attention Styles beside its plain entry Style: TimeAttention
        /// and Below2992Attention. The weather station report view below has only the time one.
        /// </summary>
        Style AltimeterSettingsViewMenuTitleSuppressionPickAreaOpaque { get; }

        Style AltimeterSettingsViewBorder { get; }

        Style AltimeterSettingsViewEntry { get; }

        Style AltimeterSettingsViewTimeAttention { get; }

        Style AltimeterSettingsViewBelow2992Attention { get; }

        Style WeatherStationReportViewMenuTitleSuppressionPickAreaOpaque { get; }

        Style WeatherStationReportViewBorder { get; }

        Style WeatherStationReportViewEntry { get; }

        Style WeatherStationReportViewTimeAttention { get; }

        /// <summary>
        /// Geomap Styles are methods taking a Bcg, one for each kind of drawn item (lines, symbols
        /// and text). The Bcg value passed in selects the Style, not a property name.
        /// </summary>
        Style GeomapLines(Bcg bcg);

        Style GeomapSymbols(Bcg bcg);

        Style GeomapText(Bcg bcg);

        /// <summary>
        /// The Mca feedback area has separate check mark and X mark Styles, and the Mca cursor has
        /// distinct overstrike and insert symbols.
        /// </summary>
        Style McaFeedbackAreaCheckMark { get; }

        Style McaFeedbackAreaXMark { get; }

        Style McaViewPreviewAreaFeedbackAreaText { get; }

        Style McaViewPreviewAreaFeedbackAreaSeparatorLine { get; }

        Style McaViewOverstrikeCursorSymbol { get; }

        Style McaViewInsertCursorSymbol { get; }

        Style McaViewBorder { get; }

        Style McaViewMoveFrame { get; }

        Style ResponseAreaViewBody { get; }

        Style ResponseAreaViewBorder { get; }

        Style ResponseAreaMoveFrame { get; }

        /// <summary>
        /// Checklist entries have active and inactive Styles. The header, menu pick area and
        /// suppression pick area come as Opaque here and as Transparent further down.
        /// </summary>
        Style CheckListViewBody { get; }

        Style CheckListViewBorder { get; }

        Style CheckListViewHeaderOpaque { get; }

        Style CheckListViewMenuPickAreaOpaque { get; }

        Style CheckListViewSuppressionPickAreaOpaque { get; }

        Style CheckListViewEntryActive { get; }

        Style CheckListViewEntryInactive { get; }

        Style TimeViewBody { get; }

        Style TimeViewBorder { get; }

        Style TimeViewMoveOutline { get; }

        /// <summary>
        /// Only three copy/move eligibility combinations have members, so a caller must map a
        /// button's state onto one of these three names.
        /// </summary>
        Style ButtonControlPickAreaEligibleMoveIneligibleCopy { get; }

        Style ButtonControlPickAreaEligibleCopyIneligibleMove { get; }

        Style ButtonControlPickAreaIneligibleCopyIneligibleMove { get; }

        Style ButtonControlPickAreaBorder { get; }

        Style ButtonExpansionOutline { get; }

        Style ButtonMoveFrame { get; }

        /// <summary>
        /// Command button pick areas have three fill states (emphasis active, emphasis, and without
        /// emphasis), plus a border and an active outline.
        /// </summary>
        Style CommandButtonActiveOutline { get; }

        Style CommandButtonPickAreaWithEmphasisActive { get; }

        Style CommandButtonPickAreaWithEmphasis { get; }

        Style CommandButtonPickAreaWithoutEmphasis { get; }

        Style CommandButtonPickAreaBorder { get; }

        Style ToolbarCursorSelectionEmphasisBox { get; }

        Style DeletionX { get; }

        Style HorizontalToolbar { get; }

        Style HorizontalToolbarMoveDownPickArea { get; }

        Style HorizontalToolbarMoveDownPickAreaBorder { get; }

        Style IncDecButtonPickArea { get; }

        Style IncDecButtonPickAreaBorder { get; }

        Style IncDecAutoRepeatButtonPickArea { get; }

        Style IncDecAutoRepeatButtonPickAreaBorder { get; }

        /// <summary>
        /// Menu buttons have a third fill state, InactiveDeemphasis, beside active and inactive.
        /// </summary>
        Style MenuButtonPickAreaActive { get; }

        Style MenuButtonPickAreaInactive { get; }

        Style MenuButtonPickAreaInactiveDeemphasis { get; }

        Style MenuButtonPickAreaBorder { get; }

        /// <summary>
        /// Press-and-hold buttons style the pick area and its cut corner separately, each in an
        /// active and an inactive form.
        /// </summary>
        Style PressHoldButtonPickAreaActive { get; }

        Style PressHoldButtonCutCornerActive { get; }

        Style PressHoldButtonPickAreaInactive { get; }

        Style PressHoldButtonCutCornerInactive { get; }

        Style PressHoldButtonBorder { get; }

        Style StatusViewDisplayButtonInactiveNoUnacknowledged { get; }

        /// <summary>
        /// Active toggle buttons split into selectable and not selectable, while the inactive state
        /// has a single Style.
        /// </summary>
        Style ToggleButtonPickAreaActiveSelectable { get; }

        Style ToggleButtonPickAreaActiveNotSelectable { get; }

        Style ToggleButtonPickAreaInactive { get; }

        Style ToggleButtonBorder { get; }

        Style Toolbar { get; }

        Style ToolbarInteriorBorder { get; }

        Style ToolbarSelectionEmphasis { get; }

        Style ToolbarFontSizeButtonPickAreaDeemphasized { get; }

        Style ToolbarFontSizeButtonPickAreaEmphasized { get; }

        /// <summary>
        /// The popup body has three emphasis kinds (initiator, receiver and acknowledged), each
        /// with a cursor-selection twin, giving six body fill members in all.
        /// </summary>
        Style PointOutAcknowledgePopUpTitle { get; }

        Style PointOutAcknowledgePopUpClosePickArea { get; }

        Style PointOutAcknowledgePopUpClosePickAreaCursorEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyBorder { get; }

        Style PointOutAcknowledgePopUpBodyWithInitiatorEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyWithInitiatorCursorSelectionEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyWithReceiverEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyWithReceiverCursorSelectionEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyWithAcknowledgedEmphasis { get; }

        Style PointOutAcknowledgePopUpBodyWithAcknowledgedCursorSelectionEmphasis { get; }

        /// <summary>
        /// Ground data blocks and ground targets have their own Styles, with heavy targets as a
        /// separate one.
        /// </summary>
        Style GroundDataBlocks { get; }

        Style GroundTargets { get; }

        Style GroundHeavyTargets { get; }

        /// <summary>
        /// View menus here and below share a common shape: border, brightness, font size, opaque,
        /// close and title pick areas, some in active and inactive forms.
        /// </summary>
        Style TimeViewMenuBorderPickAreaActive { get; }

        Style TimeViewMenuBorderPickAreaInactive { get; }

        Style TimeViewMenuBrightnessPickArea { get; }

        Style TimeViewMenuFontSizePickArea { get; }

        Style TimeViewMenuOpaquePickAreaActive { get; }

        Style TimeViewMenuOpaquePickAreaInactive { get; }

        Style TimeViewMenuClosePickArea { get; }

        Style TimeViewMenuTitle { get; }

        Style TimeViewMenuCursorEmphasis { get; }

        /// <summary>
        /// Scroll bars come in emphasized and deemphasized Styles here, and likewise in the Mca,
        /// beacon code, checklist, weather report, altimeter and Crr views.
        /// </summary>
        Style ResponseAreaViewScrollBarsEmphasized { get; }

        Style ResponseAreaViewScrollBarsDeemphasized { get; }

        Style ResponseAreaViewMenuBrightnessPickArea { get; }

        Style ResponseAreaViewMenuFontSizePickArea { get; }

        Style ResponseAreaViewMenuWidthPickArea { get; }

        Style ResponseAreaViewMenuClosePickArea { get; }

        Style ResponseAreaViewMenuClearPickArea { get; }

        Style ResponseAreaViewMenuTitle { get; }

        Style McaViewScrollBarsEmphasized { get; }

        Style McaViewScrollBarsDeemphasized { get; }

        Style McaViewCursorEmphasis { get; }

        Style McaViewMenuBrightnessPickArea { get; }

        Style McaViewMenuFontSizePickArea { get; }

        Style McaViewMenuPaLinesPickArea { get; }

        Style McaViewMenuWidthPickArea { get; }

        Style McaViewMenuClosePickArea { get; }

        Style McaViewMenuTitle { get; }

        /// <summary>
        /// Scope marker waypoints, locations and centerlines each get their own Style.
        /// </summary>
        Style ScopeMarkerWaypoints { get; }

        Style ScopeMarkerLocations { get; }

        Style ScopeMarkerCenterlines { get; }

        Style BeaconCodeViewBodyEntryWithEmphasis { get; }

        Style BeaconCodeViewScrollBarsEmphasized { get; }

        Style BeaconCodeViewScrollBarsDeemphasized { get; }

        Style BeaconCodeViewCursorSelectionEmphasis { get; }

        Style BeaconCodeViewPopupDeletePickArea { get; }

        Style BeaconCodeViewPopupDeletePickAreaOutline { get; }

        Style BeaconCodeViewPopupInputTitleClosePickAreas { get; }

        Style BeaconCodeViewPopupInputText { get; }

        Style BeaconCodeViewPopupInputErrorText { get; }

        Style BeaconCodeViewPopupInputBorder { get; }

        Style BeaconCodeViewMenuTitleClosePickAreas { get; }

        /// <summary>
        /// This view and the Crr view call the non-opaque form SemiTransparent, while the weather
        /// report and altimeter views call it Transparent.
        /// </summary>
        Style BeaconCodeViewMenuOpaquePickAreaSemiTransparent { get; }

        Style BeaconCodeViewMenuOpaquePickAreaOpaque { get; }

        Style BeaconCodeViewMenuBorderPickAreaEmphasized { get; }

        Style BeaconCodeViewMenuBorderPickAreaDeemphasized { get; }

        Style BeaconCodeViewMenuMenuLinesColumnsFontSizeBrightnessPickAreas { get; }

        Style BeaconCodeViewMenuSortPickAreaEmphasized { get; }

        Style BeaconCodeViewMenuSortPickAreaDeemphasized { get; }

        Style BeaconCodeViewMenuOutlines { get; }

        Style BeaconCodeViewMenuTitleSuppressionPickAreaTransparent { get; }

        /// <summary>
        /// The checklist menu has a highlight brightness pick area separate from its plain
        /// brightness pick area. Its lines pick area exists only in a Selectable form.
        /// </summary>
        Style CheckListViewMenuBorderPickAreaActive { get; }

        Style CheckListViewMenuBorderPickAreaInactive { get; }

        Style CheckListViewMenuBrightnessPickArea { get; }

        Style CheckListViewMenuHighlightBrightnessPickArea { get; }

        Style CheckListViewMenuFontSizePickArea { get; }

        Style CheckListViewMenuLinesPickAreaSelectable { get; }

        Style CheckListViewMenuOpaquePickAreaActive { get; }

        Style CheckListViewMenuOpaquePickAreaInactive { get; }

        Style CheckListViewMenuClosePickArea { get; }

        Style CheckListViewMenuTitle { get; }

        Style CheckListViewMenuCursorEmphasis { get; }

        Style CheckListViewScrollPickAreasEmphasized { get; }

        Style CheckListViewScrollPickAreasDeemphasized { get; }

        /// <summary>
        /// These are the Transparent counterparts of the three checklist Opaque members that follow
        /// CheckListViewBody.
        /// </summary>
        Style CheckListViewHeaderTransparent { get; }

        Style CheckListViewMenuPickAreaTransparent { get; }

        Style CheckListViewSuppressionPickAreaTransparent { get; }

        Style CheckListViewMoveFrame { get; }

        Style WeatherStationReportViewCursorEmphasis { get; }

        Style WeatherStationReportViewPopUpDelete { get; }

        Style WeatherStationReportViewPopUpDeleteOutline { get; }

        Style WeatherStationReportViewPopUpInputTitleClosePickAreas { get; }

        Style WeatherStationReportViewPopUpInputBoxInput { get; }

        Style WeatherStationReportViewPopUpInputBoxError { get; }

        Style WeatherStationReportViewPopUpInputBorder { get; }

        Style WeatherStationReportViewMenuTitleClosePickAreas { get; }

        Style WeatherStationReportViewMenuOpaquePickAreaTransparent { get; }

        Style WeatherStationReportViewMenuOpaquePickAreaOpaque { get; }

        Style WeatherStationReportViewMenuPickAreaActive { get; }

        Style WeatherStationReportViewMenuPickAreaInactive { get; }

        Style WeatherStationReportViewMenuLinesFontBrightnessPickAreas { get; }

        Style WeatherStationReportViewMenuBorder { get; }

        Style WeatherStationReportViewEntryEmphasized { get; }

        Style WeatherStationReportViewScollBarsEmphasized { get; }

        Style WeatherStationReportViewScollBarsDeemphasized { get; }

        /// <summary>
        /// Tear-off Styles come as a NotTornOff and TornOff pair, both here and for the altimeter
        /// view.
        /// </summary>
        Style WeatherStationReportTearOffNotTornOff { get; }

        Style WeatherStationReportTearOffTornOff { get; }

        Style WeatherStationReportViewMenuTitleSuppressionPickAreaTransparent { get; }

        Style AltimeterSettingsViewPopupDeleteOutline { get; }

        Style AltimeterSettingsViewMenuClosePickArea { get; }

        Style AltimeterSettingsViewMenuOpaquePickAreaTransparent { get; }

        Style AltimeterSettingsViewMenuOpaquePickAreaOpaque { get; }

        Style AltimeterSettingsViewMenuBorderTearoffPickAreasEmphasized { get; }

        Style AltimeterSettingsViewMenuBorderTearoffPickAreasDeemphasized { get; }

        Style AltimeterSettingsViewMenuLinesColumnsFontBrightnessPickAreas { get; }

        Style AltimeterSettingsViewMenuTemplatePickArea { get; }

        Style AltimeterSettingsViewMenuOutline { get; }

        Style AltimeterSettingsViewEntrySelected { get; }

        Style AltimeterSettingsViewScrollBarsEmphasized { get; }

        Style AltimeterSettingsViewScrollBarsDeemphasized { get; }

        Style AltimeterSettingsViewCursorSelection { get; }

        Style AltimeterSettingsViewPopupDelete { get; }

        Style AltimeterSettingsViewTearOffNotTornOff { get; }

        Style AltimeterSettingsViewTearOffTornOff { get; }

        Style AltimeterSettingsViewMenuTitleSuppressionPickAreaTransparent { get; }

        Style CrrViewMenuTitleClosePickAreas { get; }

        Style CrrViewMenuOpaquePickAreaSemiTransparent { get; }

        Style CrrViewMenuOpaquePickAreaOpaque { get; }

        Style CrrViewMenuBorderPickAreaEmphasized { get; }

        Style CrrViewMenuBorderPickAreaDeemphasized { get; }

        Style CrrViewMenuMenuLinesFontSizeBrightnessPickArea { get; }

        Style CrrViewMenuListPickAreaEmphasized { get; }

        Style CrrViewMenuListPickAreaDeemphasized { get; }

        Style CrrViewScrollBarsEmphasized { get; }

        Style CrrViewScrollBarsDeemphasized { get; }

        Style CrrViewSdlgPanelOutline { get; }

        Style CrrViewMenuTitleSuppressionPickAreaTransparent { get; }

        Style CrrViewMenuOutlines { get; }

        /// <summary>
        /// The range color pick areas are fixed per color: four colors, each with an emphasis form.
        /// They take no CrrColor, unlike CrrViewMenuColorPickArea at the end, so only these four
        /// colors are covered as properties.
        /// </summary>
        Style CrrViewMenuRangeColorPickAreaGreen { get; }

        Style CrrViewMenuRangeColorPickAreaCoral { get; }

        Style CrrViewMenuRangeColorPickAreaWhite { get; }

        Style CrrViewMenuRangeColorPickAreaYellow { get; }

        Style CrrViewMenuRangeColorPickAreaEmphasisGreen { get; }

        Style CrrViewMenuRangeColorPickAreaEmphasisCoral { get; }

        Style CrrViewMenuRangeColorPickAreaEmphasisWhite { get; }

        Style CrrViewMenuRangeColorPickAreaEmphasisYellow { get; }

        /// <summary>
        /// These move-up members pair with the move-down members declared next to
        /// HorizontalToolbar.
        /// </summary>
        Style HorizontalToolbarMoveUpPickAreaBorder { get; }

        Style HorizontalToolbarMoveUpPickArea { get; }

        Style AltitudeLimitsSettingInputText { get; }

        /// <summary>
        /// The NonRvsm indicator has both a plain and an emphasis Style, but FdbSatCommIndicator
        /// has no emphasis form.
        /// </summary>
        Style FdbWithEmphasisNonRvsmIndicator { get; }

        Style FdbNonRvsmIndicator { get; }

        Style FdbSatCommIndicator { get; }

        /// <summary>
        /// The Fdb menu Styles cover the menu's outlines, backgrounds, scroll-down states, current
        /// value, invalid entries and input errors.
        /// </summary>
        Style FdbMenuCursorSelectionEmphasis { get; }

        Style FdbMenuPickAreaBackground { get; }

        Style FdbMenuScrollDownDeemphasized { get; }

        Style FdbMenuInvalid { get; }

        Style FdbMenuScrollDownEmphasized { get; }

        Style FdbMenuCurrentValue { get; }

        Style FdbMenuInputError { get; }

        Style FdbMenuEmphasisBackground { get; }

        Style FdbMenuOutlines { get; }

        /// <summary>
        /// This is the only member that takes nothing and returns nothing. Whatever it recomputes
        /// is defined by the implementation, and this interface fixes no order between it and the
        /// Style members.
        /// </summary>
        void Calculate();

        /// <summary>
        /// These three methods, like the earlier CrrColor members, return one Style for each
        /// CrrColor passed in: the Sdlg panel label, the menu group label and the menu color pick
        /// area.
        /// </summary>
        Style CrrViewSdlgPanelLabel(CrrColor color);

        Style CrrViewMenuGroupLabel(CrrColor color);

        Style CrrViewMenuColorPickArea(CrrColor color);
    }
}
