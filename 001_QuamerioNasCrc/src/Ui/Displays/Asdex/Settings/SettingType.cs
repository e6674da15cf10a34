/*
 * Names each Asdex display setting that IAsdexUndoManager can store: brightness, character size,
 * visibility, position, length, range, rotation and volume, plus data-block-area variants. Default
 * sits mid-list, so default(SettingType) is ListsBrightness, not Default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

using System;

public enum SettingType
{
    ListsBrightness,
    DcbBrightness,
    BackgroundBrightness,
    HoldBarsBrightness,
    MovementAreasBrightness,
    TrackBrightness,
    DataBlocksBrightness,
    TempMapAreasBrightness,
    TempMapTextBrightness,
    DcbCharSize,
    CoastSuspendCharSize,
    PreviewAreaCharSize,
    DataBlockCharSize,
    TempDataCharSize,
    ShowCoastList,
    CoastListLocation,
    ShowDataBlocks,
    DcbPosition,
    Default,
    HistoryLength,
    ShowHistory,
    LeaderLength,
    MapReposition,
    PreviewAreaLocation,
    Range,
    Rotation,
    VectorLength,
    ShowVectorLine,
    Volume,
    DbAreaDbCharSize,
    DbAreaDbBrightness,
    DbAreaLeaderLength,
    DbAreaLeaderDirection,
}
