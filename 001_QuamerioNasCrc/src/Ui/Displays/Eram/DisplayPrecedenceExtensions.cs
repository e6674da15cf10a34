/*
 * Extension methods on DisplayPrecedenceManager.DisplayPrecedence that turn a display layer into
 * its pick layer, compute a z-index from the settings-driven precedence table, and sort a layer
 * into the opaque or semi-transparent group. ToPickPrecedence and the two predicates are pure
 * switches with no shared state. GetZIndex calls DisplayPrecedenceManager.GetDisplayPrecedences
 * with the supplied settings on every call, so the result follows whatever those settings say at
 * that moment.
 */
using System;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public static class DisplayPrecedenceExtensions
{
    /// <summary>
    /// Maps each of the thirteen listed layers to the pick precedence member of the same name,
    /// which keeps drawing order and hit-testing order tied to the same layers. Any other value
    /// throws an ApplicationException that names the value, so adding a display layer without
    /// adding a case here fails at run time.
    /// </summary>
    public static PickPrecedenceManager.PickPrecedence ToPickPrecedence(
        this DisplayPrecedenceManager.DisplayPrecedence displayPrecedence) => displayPrecedence switch
    {
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueCrrView =>
            PickPrecedenceManager.PickPrecedence.OpaqueCrrView,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueBeaconCodeView =>
            PickPrecedenceManager.PickPrecedence.OpaqueBeaconCodeView,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueAltimeterSettingsView =>
            PickPrecedenceManager.PickPrecedence.OpaqueAltimeterSettingsView,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueChecklistView =>
            PickPrecedenceManager.PickPrecedence.OpaqueChecklistView,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueTimeView =>
            PickPrecedenceManager.PickPrecedence.OpaqueTimeView,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueWeatherStationReportView =>
            PickPrecedenceManager.PickPrecedence.OpaqueWeatherStationReportView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentCrrView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentCrrView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentBeaconCodeView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentBeaconCodeView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentAltimeterSettingsView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentAltimeterSettingsView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentChecklistView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentChecklistView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentTimeView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentTimeView,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentWeatherStationReportView =>
            PickPrecedenceManager.PickPrecedence.SemiTransparentWeatherStationReportView,
        DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons =>
            PickPrecedenceManager.PickPrecedence.TearOffButtons,
        _ =>
            throw new ApplicationException($"Display precedence not mapped to pick precedence: {displayPrecedence}.")
    };

    /// <summary>
    /// Builds a spec from the layer and the optional id, which lets several entries share one
    /// layer, and reads its number from the precedence table. The sign is flipped so the order
    /// reverses: precedence 3 gives -3, which sorts below precedence 1 at -1.
    /// </summary>
    public static double GetZIndex(
        this DisplayPrecedenceManager.DisplayPrecedence precedence,
        EramDisplaySettings displaySettings,
        string? id = null) =>
        -DisplayPrecedenceManager.GetDisplayPrecedences(displaySettings)[
            new DisplayPrecedenceManager.DisplayPrecedenceSpec(precedence, id)];

    /// <summary>
    /// True only for the six Opaque members; every semi-transparent layer and TearOffButtons give
    /// false.
    /// </summary>
    public static bool IsOpaqueView(this DisplayPrecedenceManager.DisplayPrecedence precedence) => precedence switch
    {
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueAltimeterSettingsView => true,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueBeaconCodeView => true,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueChecklistView => true,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueCrrView => true,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueTimeView => true,
        DisplayPrecedenceManager.DisplayPrecedence.OpaqueWeatherStationReportView => true,
        _ => false
    };

    /// <summary>
    /// TearOffButtons is grouped with the six semi-transparent views, so this predicate and
    /// IsOpaqueView are never both true for one value; a value outside both lists is neither.
    /// </summary>
    public static bool IsSemiTransparentView(this DisplayPrecedenceManager.DisplayPrecedence precedence) => precedence switch
    {
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentAltimeterSettingsView => true,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentBeaconCodeView => true,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentChecklistView => true,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentCrrView => true,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentTimeView => true,
        DisplayPrecedenceManager.DisplayPrecedence.SemiTransparentWeatherStationReportView => true,
        DisplayPrecedenceManager.DisplayPrecedence.TearOffButtons => true,
        _ => false
    };
}
