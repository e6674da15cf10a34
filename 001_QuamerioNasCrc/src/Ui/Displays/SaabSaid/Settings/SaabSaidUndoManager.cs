/*
 * Lets the SaabSaid display undo its most recent settings change. Before changing something,
 * callers store the old value with SetStoredSetting. Undo passes that value to RevertSetting,
 * which writes it back onto the pref set, the window the change was made on, the selected DB
 * area's traits or the map engine; Undo then empties the slot and publishes a redraw request.
 * ResetDefaults can itself be undone: it snapshots the display settings and each track's and temp
 * text's data block flag into a StoredPreDefaultSetting, stores that as a Default setting, and
 * UndoDefault replays it. The shared state is the context's display settings, the window manager's
 * windows and the two repositories.
 */
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// Names each setting that can be stored for undo. Every member currently has a case in
/// RevertSetting; a member without one would be stored but change nothing on undo.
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
/// Undo returns false when nothing is stored. RevertSetting can also be called directly with any
/// setting, and it never reads or clears the stored slot.
/// </summary>
public interface ISaabSaidUndoManager
{
    void SetStoredSetting(SettingType type, object value);
    void ClearStoredSetting();
    Task<bool> Undo();
    Task RevertSetting(StoredSetting setting);
    void ResetDefaults();
}

/// <summary>
/// The display settings and data block overrides as they were before a reset to defaults.
/// </summary>
public record StoredPreDefaultSetting(
    SaabSaidDisplaySettings DisplaySettings,
    Dictionary<string, bool?> ShowDataBlockTracks,
    Dictionary<string, bool?> ShowDataBlockTempText);

/// <summary>
/// Keeps one undo slot: storing a setting replaces the previous one, so only the latest change can
/// be undone.
/// </summary>
public class SaabSaidUndoManager(
    SaabSaidDisplayContext displayContext,
    ISaabSaidWindowManager windowManager,
    ISaabSaidTrackRepository trackRepository,
    ISaabSaidTempDataRepository tempDataRepository) : ISaabSaidUndoManager
{
    /// <summary>
    /// Fresh default instances, built once and only read here, that supply the default values for
    /// ResetDefaults.
    /// </summary>
    private static readonly SaabSaidDisplaySettings sDefaultDisplaySettings = new();
    private static readonly PrefSet sDefaultPrefSet = new();
    private static readonly SaabSaidWindowSettings sDefaultWindowSettings = new();

    /// <summary>
    /// The one undo slot; null means Undo has nothing to do.
    /// </summary>
    private StoredSetting? mStoredSetting;

    /// <summary>
    /// These are expression-bodied, so each use re-reads the display context and the window manager
    /// instead of keeping objects obtained earlier.
    /// </summary>
    private SaabSaidDisplaySettings DisplaySettings => displayContext.Settings;
    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;
    private SaabSaidWindow MainWindow => windowManager.MainWindow;
    private SaabSaidWindowSettings MainWindowSettings => MainWindow.Settings;

    /// <summary>
    /// Value is what RevertSetting writes back, so it must be the setting's value before the
    /// change, boxed as the exact type its case casts to. For example, storing 80 for
    /// TrackBrightness makes Undo set TrackBrightness to 80. The active window's id is captured at
    /// this moment.
    /// </summary>
    public void SetStoredSetting(SettingType type, object value)
    {
        mStoredSetting = new StoredSetting(type, value, windowManager.ActiveWindow.Id);
    }

    /// <summary>
    /// Empties the slot, so a later Undo returns false.
    /// </summary>
    public void ClearStoredSetting()
    {
        mStoredSetting = null;
    }

    /// <summary>
    /// Returns true whenever a setting was stored, even when RevertSetting finds no visible window
    /// and changes nothing. Either way the slot is emptied, so a second Undo in a row returns
    /// false.
    /// </summary>
    public async Task<bool> Undo()
    {
        if (mStoredSetting == null)
        {
            return false;
        }

        // Awaited before the slot is cleared and the redraw is published, so the redraw sees the
        // reverted values.
        await RevertSetting(mStoredSetting);
        mStoredSetting = null;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return true;
    }

    /// <summary>
    /// Window settings go back to the window the change was made on; nothing is done when that
    /// window is gone or hidden. Trait area settings apply to the selected data block area.
    /// </summary>
    public Task RevertSetting(StoredSetting setting)
    {
        // Finds the window in the current pref set by the id captured when the setting was stored.
        // This runs for every type, pref-set-wide ones such as DcbBrightness included, so those
        // are skipped too when the window is gone or hidden.
        var window = CurrentPrefSet.Windows.Find(w => w.Id == setting.WindowId);
        if (window == null || window.IsHidden)
        {
            return Task.CompletedTask;
        }

        // The active window is switched before its engine is read, so Range, Rotation and
        // MapReposition act on the engine the manager reports for the stored window.
        windowManager.SetActiveWindow(setting.WindowId);
        var engine = windowManager.ActiveWindow.Engine;
        // Null when no DB area is selected; the four DbArea cases are guarded on it, and with no
        // area they match nothing and do nothing.
        var traits = displayContext.SelectedDbArea?.Traits;

        switch (setting.Type)
        {
            // Each cast unboxes, so the stored object must be exactly that type; a boxed long or
            // double stored for an int setting throws InvalidCastException.
            case SettingType.ListsBrightness: CurrentPrefSet.ListsBrightness = (int)setting.Value; break;
            case SettingType.DcbBrightness: CurrentPrefSet.DcbBrightness = (int)setting.Value; break;
            case SettingType.BackgroundBrightness: window.BackgroundBrightness = (int)setting.Value; break;
            case SettingType.HoldBarsBrightness: window.HoldBarsBrightness = (int)setting.Value; break;
            case SettingType.MovementAreasBrightness: window.MovementAreasBrightness = (int)setting.Value; break;
            case SettingType.TrackBrightness: window.TrackBrightness = (int)setting.Value; break;
            case SettingType.DataBlocksBrightness: window.DataBlocksBrightness = (int)setting.Value; break;
            case SettingType.TempMapAreasBrightness: window.TempMapAreasBrightness = (int)setting.Value; break;
            case SettingType.TempMapTextBrightness: window.TempMapTextBrightness = (int)setting.Value; break;
            case SettingType.DcbCharSize: CurrentPrefSet.DcbCharSize = (int)setting.Value; break;
            case SettingType.CoastSuspendCharSize: CurrentPrefSet.CoastSuspendCharSize = (int)setting.Value; break;
            case SettingType.PreviewAreaCharSize: CurrentPrefSet.PreviewAreaCharSize = (int)setting.Value; break;
            case SettingType.DataBlockCharSize: window.DataBlockCharSize = (int)setting.Value; break;
            case SettingType.TempDataCharSize: window.TempDataCharSize = (int)setting.Value; break;
            case SettingType.ShowCoastList: CurrentPrefSet.ShowCoastList = (bool)setting.Value; break;
            case SettingType.CoastListLocation: CurrentPrefSet.CoastListLocation = (RelativeLocation)setting.Value; break;
            case SettingType.PreviewAreaLocation: CurrentPrefSet.PreviewAreaLocation = (RelativeLocation)setting.Value; break;
            case SettingType.ShowDataBlocks: window.ShowDataBlocks = (bool)setting.Value; break;
            case SettingType.DcbPosition: CurrentPrefSet.DcbPosition = (DcbPosition)setting.Value; break;
            case SettingType.HistoryLength: window.HistoryLength = (int)setting.Value; break;
            case SettingType.ShowHistory: window.ShowHistory = (bool)setting.Value; break;
            case SettingType.LeaderLength: window.LeaderLength = (int)setting.Value; break;
            case SettingType.VectorLength: CurrentPrefSet.VectorLength = (int)setting.Value; break;
            case SettingType.ShowVectorLine: window.ShowVectorLine = (bool)setting.Value; break;
            case SettingType.RangeRingsScale: window.RangeRingsScale = (int)setting.Value; break;
            // Range and rotation are stored as double by the commands and as int by the DCB.
            case SettingType.Range: engine?.SetRange(window, Convert.ToDouble(setting.Value)); break;
            case SettingType.Rotation: engine?.SetRotation(window, Convert.ToDouble(setting.Value)); break;
            // When the window has no engine, Range, Rotation and MapReposition do nothing.
            case SettingType.MapReposition: engine?.SetCenter(window, (GeoPoint)setting.Value); break;
            case SettingType.DbAreaDbCharSize when traits != null: traits.DataBlocksCharSize = (int)setting.Value; break;
            case SettingType.DbAreaDbBrightness when traits != null: traits.DataBlocksBrightness = (int)setting.Value; break;
            case SettingType.DbAreaLeaderLength when traits != null: traits.LeaderLength = (int)setting.Value; break;
            case SettingType.DbAreaLeaderDirection when traits != null: traits.LeaderDirection = (LeaderDirection)setting.Value; break;
            // Only ResetDefaults stores this type, with a StoredPreDefaultSetting as its value.
            case SettingType.Default: UndoDefault((StoredPreDefaultSetting)setting.Value); break;
        }

        // All the work above is synchronous, so the returned task is already complete.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Resets the main window, the preference set and the display to their defaults, deletes the
    /// insets, and stores what was there so that Undo brings it back.
    /// </summary>
    public void ResetDefaults()
    {
        // The snapshot is taken before anything changes, because UndoDefault reads the old pref
        // set and window list from it. Its two dictionaries start empty and are filled below.
        var stored = new StoredPreDefaultSetting(DisplaySettings.CloneJson(), [], []);

        // Copies only the fields CopyPrefSet names, so DcbPosition and the window list keep their
        // current values.
        CopyPrefSet(sDefaultPrefSet, CurrentPrefSet);
        // The deleted-areas event is built before Clear; built afterwards, it would name no areas.
        EventBus.Publish(this, new SaabSaidDbAreasDeleted(MainWindowSettings.DataBlockTraitAreas.Select(a => a.Area).ToArray()), DisplaySettings.EventScope);
        MainWindowSettings.DataBlockTraitAreas.Clear();
        CopyWindow(sDefaultWindowSettings, MainWindowSettings);
        // Range, rotation and center are not part of CopyWindow; they are set through the engine
        // from the configuration and the airport location, and stay unchanged when the main window
        // has no engine.
        MainWindow.Engine?.SetRange(MainWindowSettings, displayContext.Configuration.DefaultZoomRange);
        MainWindow.Engine?.SetRotation(MainWindowSettings, displayContext.Configuration.DefaultRotation);
        MainWindow.Engine?.SetCenter(MainWindowSettings, displayContext.Airport.Location);

        // Records each track's old data block flag for the main window under its aircraft id, then
        // calls the one-argument SetShowDataBlock. If two tracks share an aircraft id, the indexer
        // overwrites, so only the last one's value is kept.
        foreach (var track in trackRepository.GetAll())
        {
            stored.ShowDataBlockTracks[track.AircraftId] = track.GetShowDataBlock(MainWindowSettings.Id);
            track.SetShowDataBlock(MainWindowSettings.Id);
        }

        // Temp texts follow the same rule, keyed by text id.
        foreach (var text in tempDataRepository.GetAllText())
        {
            stored.ShowDataBlockTempText[text.Id] = text.GetShowDataBlock(MainWindowSettings.Id);
            text.SetShowDataBlock(MainWindowSettings.Id);
        }

        // Insets are deleted only after the snapshot at the top has captured their settings;
        // UndoDefault adds them back from it.
        windowManager.DeleteAllInsets();
        // NightMode and DcbOff belong to the display settings rather than the pref set, so they
        // are reset here one by one.
        DisplaySettings.NightMode = sDefaultDisplaySettings.NightMode;
        DisplaySettings.DcbOff = sDefaultDisplaySettings.DcbOff;

        // Replaces any earlier stored change, so after a reset only the reset itself can be
        // undone. The window id recorded is the one active after the insets are deleted.
        SetStoredSetting(SettingType.Default, stored);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    /// <summary>
    /// Replays a snapshot made by ResetDefaults. Windows[0] of the stored pref set is read without
    /// a check as the main window's settings, so an empty list throws. Each entry after it is
    /// re-added as a new window.
    /// </summary>
    private void UndoDefault(StoredPreDefaultSetting stored)
    {
        var prefSet = stored.DisplaySettings.CurrentPrefSet;
        var mainSettings = prefSet.Windows[0];

        DisplaySettings.NightMode = stored.DisplaySettings.NightMode;
        DisplaySettings.DcbOff = stored.DisplaySettings.DcbOff;
        CopyPrefSet(prefSet, CurrentPrefSet);
        CopyWindow(mainSettings, MainWindowSettings);
        // Range, rotation and center come back through the engine, as in ResetDefaults, and are
        // skipped when there is no engine.
        MainWindow.Engine?.SetRange(MainWindowSettings, mainSettings.Range);
        MainWindow.Engine?.SetRotation(MainWindowSettings, mainSettings.Rotation);
        MainWindow.Engine?.SetCenter(MainWindowSettings, mainSettings.Center);

        // Each stored trait area is appended to the main window's list and announced with its own
        // SaabSaidDbTraitAreaEdited event.
        foreach (var area in mainSettings.DataBlockTraitAreas)
        {
            MainWindowSettings.DataBlockTraitAreas.Add(area);
            EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(area, MainWindowSettings.Id, true), DisplaySettings.EventScope);
        }

        // Only tracks recorded at reset time are restored; tracks that appeared later keep their
        // current flag. For example, with track A recorded as null and track B arriving
        // afterwards, A gets SetShowDataBlock(id, null) and B is untouched.
        foreach (var track in trackRepository.GetAll().Where(t => stored.ShowDataBlockTracks.ContainsKey(t.AircraftId)))
        {
            track.SetShowDataBlock(MainWindowSettings.Id, stored.ShowDataBlockTracks[track.AircraftId]);
        }

        // Temp texts follow the same rule: only those recorded at reset time get their stored flag
        // back.
        foreach (var text in tempDataRepository.GetAllText().Where(t => stored.ShowDataBlockTempText.ContainsKey(t.Id)))
        {
            text.SetShowDataBlock(MainWindowSettings.Id, stored.ShowDataBlockTempText[text.Id]);
        }

        // The first window is skipped because its values went into the existing main window above.
        // Each later one is added both to the current pref set's list and to the window manager.
        foreach (var window in prefSet.Windows.Skip(1))
        {
            CurrentPrefSet.Windows.Add(window);
            windowManager.AddWindow(window);
        }
    }

    /// <summary>
    /// Copies nine pref-set-wide values; DcbPosition and the window list are not among them.
    /// </summary>
    private static void CopyPrefSet(PrefSet from, PrefSet to)
    {
        to.ListsBrightness = from.ListsBrightness;
        to.DcbBrightness = from.DcbBrightness;
        to.DcbCharSize = from.DcbCharSize;
        to.CoastSuspendCharSize = from.CoastSuspendCharSize;
        to.PreviewAreaCharSize = from.PreviewAreaCharSize;
        to.ShowCoastList = from.ShowCoastList;
        to.CoastListLocation = from.CoastListLocation;
        to.PreviewAreaLocation = from.PreviewAreaLocation;
        to.VectorLength = from.VectorLength;
    }

    /// <summary>
    /// Copies sixteen per-window values. Range, rotation, center, RangeRingsScale and trait areas
    /// are not among them.
    /// </summary>
    private static void CopyWindow(SaabSaidWindowSettings from, SaabSaidWindowSettings to)
    {
        to.BackgroundBrightness = from.BackgroundBrightness;
        to.HoldBarsBrightness = from.HoldBarsBrightness;
        to.MovementAreasBrightness = from.MovementAreasBrightness;
        to.TrackBrightness = from.TrackBrightness;
        to.DataBlocksBrightness = from.DataBlocksBrightness;
        to.TempMapAreasBrightness = from.TempMapAreasBrightness;
        to.TempMapTextBrightness = from.TempMapTextBrightness;
        to.FullDataBlocks = from.FullDataBlocks;
        to.ShowDataBlocks = from.ShowDataBlocks;
        to.DataBlockCharSize = from.DataBlockCharSize;
        to.TempDataCharSize = from.TempDataCharSize;
        to.HistoryLength = from.HistoryLength;
        to.ShowHistory = from.ShowHistory;
        to.LeaderDirection = from.LeaderDirection;
        to.LeaderLength = from.LeaderLength;
        to.ShowVectorLine = from.ShowVectorLine;
    }
}
