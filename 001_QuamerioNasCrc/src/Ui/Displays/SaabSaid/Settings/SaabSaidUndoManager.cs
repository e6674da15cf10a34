using System.Threading.Tasks;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// Kinds of setting that the undo manager can store and revert.
/// </summary>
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
    RangeRingsScale,
    Rotation,
    VectorLength,
    ShowVectorLine,
    DbAreaDbCharSize,
    DbAreaDbBrightness,
    DbAreaLeaderLength,
    DbAreaLeaderDirection
}

/// <summary>
/// Keeps a stored setting so that it can later be undone or reverted.
/// </summary>
public interface ISaabSaidUndoManager
{
    void SetStoredSetting(SettingType type, object value);
    void ClearStoredSetting();
    /// <summary>
    /// The result tells the caller whether the undo was carried out.
    /// </summary>
    Task<bool> Undo();
    Task RevertSetting(StoredSetting setting);
    void ResetDefaults();
}
