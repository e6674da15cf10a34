/*
 * Declares three enums used by SaabSaid input commands: a cursor override, the kind of mouse
 * capture in progress, and the command type. Each starts with a neutral member, None or Released,
 * at value 0. An unset field of the enum type therefore holds that member.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;

/// <summary>
/// Move and Scope share names with CursorType but have different numbers, so a plain cast maps by
/// number. For example, override Move (2) becomes CursorType.Captured (2), and Scope (3) becomes
/// Select (3).
/// </summary>
public enum CursorTypeOverride
{
    None,
    Hidden,
    Move,
    Scope
}

/// <summary>
/// Released, value 0, is the no-capture state; the nine other members name what the mouse is
/// captured for.
/// </summary>
public enum MouseCaptureType
{
    Released,
    Dcb,
    Point,
    Box,
    TempDataPresets,
    PrefSets,
    ListPosition,
    WindowPosition,
    ResizeWindow,
    Screen
}

/// <summary>
/// Values follow declaration order from None = 0, so inserting a member renumbers every later one.
/// Any code that casts or stores these numbers would then read a different command.
/// </summary>
public enum SaabSaidCommandType
{
    None,
    TagTarget,
    TerminateTrack,
    InitiateControl,
    SuspendTrack,
    EditDatablockFields,
    ChangeLeaderDirection,
    ChangeLeaderLengths,
    DotCommand,
    RecallFlightPlan,
    SetVoiceType,
    MultiCommand,
    SetScratchpad1,
    SetScratchpad2,
    Range,
    MapReposition,
    Rotate,
    Prefs,
    Brightness,
    HoldBarsBrightness,
    MovementAreasBrightness,
    BackgroundBrightness,
    TrackBrightness,
    DataBlocksBrightness,
    ListsBrightness,
    TempMapAreasBrightness,
    TempMapTextBrightness,
    DcbBrightness,
    CharSize,
    DataBlockCharSize,
    DcbCharSize,
    CoastSuspendCharSize,
    TempDataCharSize,
    PreviewAreaCharSize,
    Tools,
    ToolsRange,
    RangeRingScale,
    ToolsMapReposition,
    ToolsRotate,
    NewWindow,
    ToolsNewWindow,
    DeleteWindow,
    ResizeWindow,
    WindowReposition,
    History,
    PreviewReposition,
    MultiPreviewReposition,
    CoastReposition,
    ToolsCoastReposition,
    MultiCoastReposition,
    CursorSpeed,
    VectorLength,
    TempData,
    TempDataClosedRunway,
    StoredGlobalTempData,
    SaveTempDataPreset,
    SaveTempDataPresetText,
    DeleteTempDataPreset,
    ConfirmDeleteTempDataPreset,
    DefineClosedArea,
    DefineRestrictedArea,
    DefineTempText,
    DefineTempTextLocation,
    HideTempData,
    DeleteGlobalTempData,
    LeaderLength,
    DbArea,
    DefineTraitArea,
    DefineTraitAreaTraits,
    DefineTraitAreaDbCharSize,
    DefineTraitAreaDbBrightness,
    DefineTraitAreaLeaderLength,
    DefineTraitAreaLeaderDirection,
    DefineOffArea,
    ModifyTraitArea,
    ModifyTraitAreaTraits,
    ModifyTraitAreaDbCharSize,
    ModifyTraitAreaDbBrightness,
    ModifyTraitAreaLeaderLength,
    ModifyTraitAreaLeaderDirection,
    DeleteAllDbAreas,
    DeleteOneDbArea,
    DbEdit,
    CursorLocation,
    SetOperatingInitials,
    SetPrefSet,
    ChangePin,
    SavePrefSet,
    ModifyPrefSet,
    DeletePrefSet
}
