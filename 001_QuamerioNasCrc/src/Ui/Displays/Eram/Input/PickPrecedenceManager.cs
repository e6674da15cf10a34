/*
 * Defines ordered lists of pickable item kinds for three situations. All three begin with the same
 * 19-entry prefix of menus, toolbars and views. The list for an empty preview area then appends
 * track, data block and target kinds with their emphasis variants. The list for a non-empty
 * preview area appends only track, target, ground and situation display kinds, and
 * DELETE_TEAROFF_ACTIVE is the prefix alone. Each list keeps its own order, independent of the
 * enum's declaration order.
 */
using System.Collections.Immutable;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Input;

public static class PickPrecedenceManager {
    /// <summary>
    /// This prefix is spread into every public list, so changing it changes all three; here
    /// RaisedHorizontalToolbarMoveDownUp comes before RaisedMasterToolbar, the reverse of the enum.
    /// </summary>
    private static readonly ImmutableArray<PickPrecedence> LEVEL_1 = [
        PickPrecedence.StartInput, PickPrecedence.DataBlockMenus, PickPrecedence.ViewFunctionMenus, PickPrecedence.ViewSettingsMenus, PickPrecedence.ToolbarControlButton, PickPrecedence.ToolbarControlMenuButtons,
        PickPrecedence.AltitudeLimitsMenu, PickPrecedence.McaView, PickPrecedence.ResponseAreaView, PickPrecedence.RaisedMasterToolbarChildMenuButtons, PickPrecedence.RaisedMasterToolbarButtons,
        PickPrecedence.RaisedHorizontalToolbarMoveDownUp, PickPrecedence.RaisedMasterToolbar, PickPrecedence.OpaqueViews, PickPrecedence.SemiTransparentViews, PickPrecedence.LoweredMasterToolbarChildMenuButtons,
        PickPrecedence.LoweredMasterToolbarButtons, PickPrecedence.LoweredHorizontalToolbarMoveDownUp, PickPrecedence.LoweredMasterToolbar
    ];

    /// <summary>
    /// Among data block kinds, selection emphasis comes before user emphasis, which comes before
    /// the plain kinds. The plain TrackPositionSymbol sits right after its selection-emphasis
    /// entry, ahead of them all. UnpairedLdbFields has selection-emphasis and plain entries but no
    /// user-emphasis entry.
    /// </summary>
    public static readonly ImmutableArray<PickPrecedence> EMPTY_PREVIEW_AREA = [
        .. LEVEL_1,
        PickPrecedence.TrackPositionSymbolWithSelectionEmphasis, PickPrecedence.TrackPositionSymbol, PickPrecedence.FdbHsfIndicatorWithSelectionEmphasis,
        PickPrecedence.FdbPointOutIndicatorWithSelectionEmphasis, PickPrecedence.FdbManualMarkedOnFrequencyWithSelectionEmphasis, PickPrecedence.FdbFieldsWithSelectionEmphasis,
        PickPrecedence.PairedEldbFieldsWithSelectionEmphasis, PickPrecedence.PairedLdbFieldsWithSelectionEmphasis, PickPrecedence.UnpairedLdbFieldsWithSelectionEmphasis, PickPrecedence.FdbHsfIndicatorWithUserEmphasis,
        PickPrecedence.FdbPointOutIndicatorWithUserEmphasis, PickPrecedence.FdbManualMarkedOnFrequencyWithUserEmphasis, PickPrecedence.FdbFieldsWithUserEmphasis,
        PickPrecedence.PairedEldbFieldsWithUserEmphasis, PickPrecedence.PairedLdbFieldsWithUserEmphasis,
        PickPrecedence.FdbHsfIndicator, PickPrecedence.FdbPointOutIndicator, PickPrecedence.FdbManualMarkedOnFrequency, PickPrecedence.FdbFields, PickPrecedence.PairedEldbFields,
        PickPrecedence.PairedLdbFields, PickPrecedence.UnpairedLdbFields, PickPrecedence.PairedBeaconTargetSymbol, PickPrecedence.PairedPrimaryTargetSymbol, PickPrecedence.UnpairedBeaconTargetSymbol,
        PickPrecedence.UnpairedPrimaryTargetSymbol, PickPrecedence.GroundDataBlocks, PickPrecedence.GroundTargets, PickPrecedence.CrrSituationDisplayLocationGroupLabels, PickPrecedence.SituationDisplay
    ];

    /// <summary>
    /// Leaves out every data block field and every emphasis entry, keeping the track position
    /// symbol, target symbols, ground items and SituationDisplay after the prefix, in the same
    /// relative order as the empty-area list.
    /// </summary>
    public static readonly ImmutableArray<PickPrecedence> NON_EMPTY_PREVIEW_AREA = [
        .. LEVEL_1,
        PickPrecedence.TrackPositionSymbol, PickPrecedence.PairedBeaconTargetSymbol, PickPrecedence.PairedPrimaryTargetSymbol, PickPrecedence.UnpairedBeaconTargetSymbol,
        PickPrecedence.UnpairedPrimaryTargetSymbol, PickPrecedence.GroundDataBlocks, PickPrecedence.GroundTargets, PickPrecedence.SituationDisplay
    ];

    /// <summary>
    /// Contains only the prefix, so nothing ranks after LoweredMasterToolbar.
    /// </summary>
    public static readonly ImmutableArray<PickPrecedence> DELETE_TEAROFF_ACTIVE = [
        .. LEVEL_1,
        // No exceptions to be added.
    ];

    /// <summary>
    /// Member values do not follow the arrays' order: for example, FdbManualMarkedOnFrequency is
    /// declared before FdbPointOutIndicator but ranked after it.
    /// </summary>
    public enum PickPrecedence {
        CapturedInput,
        StartInput,
        DataBlockMenus,
        ViewFunctionMenus,
        ViewSettingsMenus,
        ToolbarControlButton,
        ToolbarControlMenuButtons,
        AltitudeLimitsMenu,
        McaView,
        ResponseAreaView,
        RaisedMasterToolbarChildMenuButtons,
        RaisedMasterToolbarButtons,
        RaisedMasterToolbar,
        RaisedHorizontalToolbarMoveDownUp,
        LoweredHorizontalToolbarMoveDownUp,
        OpaqueViews,
        OpaqueCrrView,
        OpaqueBeaconCodeView,
        OpaqueAltimeterSettingsView,
        OpaqueWeatherStationReportView,
        OpaqueChecklistView,
        OpaqueTimeView,
        SemiTransparentViews,
        SemiTransparentCrrView,
        SemiTransparentTimeView,
        SemiTransparentChecklistView,
        LoweredMasterToolbarChildMenuButtons,
        LoweredMasterToolbarButtons,
        LoweredMasterToolbar,
        TrackPositionSymbolWithSelectionEmphasis,
        TrackPositionSymbol,
        FdbHsfIndicatorWithSelectionEmphasis,
        FdbManualMarkedOnFrequencyWithSelectionEmphasis,
        FdbPointOutIndicatorWithSelectionEmphasis,
        FdbFieldsWithSelectionEmphasis,
        PairedEldbFieldsWithSelectionEmphasis,
        PairedLdbFieldsWithSelectionEmphasis,
        FdbHsfIndicatorWithUserEmphasis,
        FdbManualMarkedOnFrequencyWithUserEmphasis,
        FdbPointOutIndicatorWithUserEmphasis,
        FdbFieldsWithUserEmphasis,
        PairedEldbFieldsWithUserEmphasis,
        PairedLdbFieldsWithUserEmphasis,
        FdbHsfIndicator,
        FdbManualMarkedOnFrequency,
        FdbPointOutIndicator,
        FdbFields,
        PairedEldbFields,
        PairedLdbFields,
        UnpairedLdb,
        PairedBeaconTargetSymbol,
        UnpairedBeaconTargetSymbol,
        PairedPrimaryTargetSymbol,
        UnpairedPrimaryTargetSymbol,
        GroundDataBlocks,
        GroundTargets,
        TearOffButtons,
        SituationDisplay,
        SemiTransparentBeaconCodeView,
        SemiTransparentWeatherStationReportView,
        SemiTransparentAltimeterSettingsView,
        CrrSituationDisplayLocationGroupLabels,
        UnpairedLdbFieldsWithSelectionEmphasis,
        UnpairedLdbFields
    }

    /// <summary>
    /// Pairs a kind with an optional Id, which is null when omitted.
    /// </summary>
    public record PickPrecedenceSpec(PickPrecedence Precedence, string Id = null);
}
