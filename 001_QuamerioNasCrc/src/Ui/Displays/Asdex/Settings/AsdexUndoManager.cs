/*
 * Keeps one undoable ASDEX display change and reverts it on request. Callers record a setting's
 * type and prior value through SetStoredSetting, tagged with the active window's id. Undo passes
 * that entry to RevertSetting, which writes the value back to the pref set, the selected
 * data-block area, the display settings or the recorded window's settings, and then clears the
 * slot. ResetDefaults is itself undoable: it captures the display settings, the per-track and
 * per-text data-block overrides and the inhibited arrival-alert positions, resets the main window
 * and pref set, deletes insets, and stores the capture as a Default entry that UndoDefault
 * replays. Inhibition changes go out as network hub calls, and UndoDefault waits for the reset's
 * calls before re-inhibiting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

public class AsdexUndoManager : IAsdexUndoManager
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IAsdexWindowManager mWindowManager;
    private readonly IAsdexSafetyLogicConfigurationRepository mSafetyLogicConfigurationRepository;
    private readonly INetworkClient mNetworkClient;
    private readonly IAsdexTrackRepository mTrackRepository;
    private readonly IAsdexTempDataRepository mTempDataRepository;

    /// <summary>
    /// The single undo slot. Each SetStoredSetting replaces it, so only the latest recorded change
    /// can be undone, and null means Undo has nothing to do.
    /// </summary>
    private StoredSetting mStoredSetting;

    /// <summary>
    /// Task for the hub calls of the most recent reset. It starts completed, so UndoDefault can
    /// await it even when no reset has run on this instance.
    /// </summary>
    private Task mPendingInhibitionReset = Task.CompletedTask;

    public AsdexUndoManager(AsdexDisplayContext displayContext, IAsdexWindowManager windowManager, IAsdexTrackRepository trackRepository, IAsdexTempDataRepository tempDataRepository, IAsdexSafetyLogicConfigurationRepository safetyLogicConfigurationRepository, INetworkClient networkClient)
    {
        mDisplayContext = displayContext;
        mWindowManager = windowManager;
        mSafetyLogicConfigurationRepository = safetyLogicConfigurationRepository;
        mNetworkClient = networkClient;
        mTrackRepository = trackRepository;
        mTempDataRepository = tempDataRepository;
    }

    /// <summary>
    /// Freshly constructed instances used only as the source of default values; ResetDefaults
    /// copies their initial property values instead of using hard-coded numbers.
    /// </summary>
    private static readonly AsdexDisplaySettings DEFAULT_DISPLAY_SETTINGS = new AsdexDisplaySettings();
    private static readonly PrefSet DEFAULT_PREF_SET = new PrefSet();
    private static readonly AsdexWindowSettings DEFAULT_WINDOW_SETTINGS = new AsdexWindowSettings();

    private AsdexDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    /// <summary>
    /// These resolve to the main window every time, whatever window is active, so the reset and its
    /// undo touch only the main window's settings and engine.
    /// </summary>
    private AsdexWindowSettings MainWindowSettings => mWindowManager.MainWindow.Settings;
    private DisplayEngine MainEngine => mWindowManager.MainWindow.Engine;

    public void SetStoredSetting(SettingType type, object value)
    {
        // The window id is captured when the change is recorded, so RevertSetting can reactivate
        // that same window later even if another window has become active since.
        mStoredSetting = new StoredSetting(type, value, mWindowManager.ActiveWindow.Id);
    }

    public void ClearStoredSetting()
    {
        mStoredSetting = null;
    }

    /// <summary>
    /// Returns false without publishing anything when the slot is empty. Otherwise the slot is
    /// cleared and true is returned even if RevertSetting skipped the change because its window is
    /// gone or hidden, so one Undo consumes a recorded change either way.
    /// </summary>
    public async Task<bool> Undo()
    {
        if (mStoredSetting == null)
            return false;

        await RevertSetting(mStoredSetting);
        mStoredSetting = null;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return true;
    }

    public async Task RevertSetting(StoredSetting setting)
    {
        // The entry is dropped silently when its window is no longer in the current pref set or is
        // hidden. This guard also covers pref-set-wide, volume, data-block-area and Default
        // entries, not just per-window ones.
        var windowIdExists = CurrentPrefSet.Windows.Find(w => w.Id == setting.WindowId);
        if (windowIdExists == null || windowIdExists.IsHidden)
            return;

        // Each case unboxes Value to the exact type it was recorded with, and a boxed value of
        // another type throws InvalidCastException. Setting types without a case leave everything
        // unchanged.
        switch (setting.Type)
        {
            case SettingType.ListsBrightness:
                CurrentPrefSet.ListsBrightness = (int)setting.Value;
                break;
            case SettingType.DcbBrightness:
                CurrentPrefSet.DcbBrightness = (int)setting.Value;
                break;
            case SettingType.BackgroundBrightness:
                // Per-window cases make the recorded window active first, so ActiveWindow on the
                // next line is that window rather than whichever one is active now.
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.BackgroundBrightness = (int)setting.Value;
                break;
            case SettingType.HoldBarsBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.HoldBarsBrightness = (int)setting.Value;
                break;
            case SettingType.MovementAreasBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.MovementAreasBrightness = (int)setting.Value;
                break;
            case SettingType.TrackBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.TrackBrightness = (int)setting.Value;
                break;
            case SettingType.DataBlocksBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.DataBlocksBrightness = (int)setting.Value;
                break;
            case SettingType.TempMapAreasBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.TempMapAreasBrightness = (int)setting.Value;
                break;
            case SettingType.TempMapTextBrightness:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.TempMapTextBrightness = (int)setting.Value;
                break;
            case SettingType.DcbCharSize:
                CurrentPrefSet.DcbCharSize = (int)setting.Value;
                break;
            case SettingType.CoastSuspendCharSize:
                CurrentPrefSet.CoastSuspendCharSize = (int)setting.Value;
                break;
            case SettingType.PreviewAreaCharSize:
                CurrentPrefSet.PreviewAreaCharSize = (int)setting.Value;
                break;
            case SettingType.DataBlockCharSize:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.DataBlockCharSize = (int)setting.Value;
                break;
            case SettingType.TempDataCharSize:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.TempDataCharSize = (int)setting.Value;
                break;
            case SettingType.ShowCoastList:
                CurrentPrefSet.ShowCoastList = (bool)setting.Value;
                break;
            case SettingType.CoastListLocation:
                CurrentPrefSet.CoastListLocation = (RelativeLocation)setting.Value;
                break;
            case SettingType.ShowDataBlocks:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.ShowDataBlocks = (bool)setting.Value;
                break;
            case SettingType.DcbPosition:
                CurrentPrefSet.DcbPosition = (DcbPosition)setting.Value;
                break;
            case SettingType.Default:
                await UndoDefault(setting);
                break;
            case SettingType.HistoryLength:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.HistoryLength = (int)setting.Value;
                break;
            case SettingType.ShowHistory:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.ShowHistory = (bool)setting.Value;
                break;
            case SettingType.LeaderLength:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.LeaderLength = (int)setting.Value;
                break;
            case SettingType.MapReposition:
                mWindowManager.SetActiveWindow(setting.WindowId);
                // Map position, range and rotation are applied through the window's engine with
                // its settings passed in, rather than assigned to a settings property.
                mWindowManager.ActiveWindow.Engine.SetCenter(mWindowManager.ActiveWindow.Settings, (GeoPoint)setting.Value);
                break;
            case SettingType.PreviewAreaLocation:
                CurrentPrefSet.PreviewAreaLocation = (RelativeLocation)setting.Value;
                break;
            case SettingType.Range:
                mWindowManager.SetActiveWindow(setting.WindowId);
                // Value must be a boxed int: it is unboxed to int and then widened to double. A
                // stored double such as 12.5 would throw here instead of converting.
                mWindowManager.ActiveWindow.Engine.SetRange(mWindowManager.ActiveWindow.Settings, (double)(int)setting.Value);
                break;
            case SettingType.Rotation:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Engine.SetRotation(mWindowManager.ActiveWindow.Settings, (double)(int)setting.Value);
                break;
            case SettingType.VectorLength:
                CurrentPrefSet.VectorLength = (int)setting.Value;
                break;
            case SettingType.ShowVectorLine:
                mWindowManager.SetActiveWindow(setting.WindowId);
                mWindowManager.ActiveWindow.Settings.ShowVectorLine = (bool)setting.Value;
                break;
            case SettingType.Volume:
                DisplaySettings.Volume = (int)setting.Value;
                break;
            case SettingType.DbAreaDbCharSize:
                // The data-block area cases write to whichever area is selected at undo time; the
                // recorded window id is used only by the guard above.
                mDisplayContext.SelectedDbArea.Traits.DataBlocksCharSize = (int)setting.Value;
                break;
            case SettingType.DbAreaDbBrightness:
                mDisplayContext.SelectedDbArea.Traits.DataBlocksBrightness = (int)setting.Value;
                break;
            case SettingType.DbAreaLeaderLength:
                mDisplayContext.SelectedDbArea.Traits.LeaderLength = (int)setting.Value;
                break;
            case SettingType.DbAreaLeaderDirection:
                mDisplayContext.SelectedDbArea.Traits.LeaderDirection = (LeaderDirection)setting.Value;
                break;
        }
    }

    /// <summary>
    /// Everything UndoDefault restores from (the settings capture, the track and text overrides and
    /// the inhibited positions) is read before the value it describes is reset or cleared.
    /// </summary>
    public void ResetDefaults()
    {
        // Taken before any setting changes. UndoDefault reads the first window in this capture's
        // window list as the main window and the rest as insets.
        var displaySettings = DisplaySettings.CloneJson();
        var trackShowDataBlockSettings = new Dictionary<string, bool?>();
        var tempDataShowDataBlockSettings = new Dictionary<string, bool?>();
        // Materialised with ToArray so it keeps the positions inhibited right now, before
        // ClearInhibitedArrivalAlerts starts disabling them.
        var positions = mSafetyLogicConfigurationRepository.GetAllInhibitedArrivalAlertPositionIds().ToArray();

        CurrentPrefSet.ListsBrightness = DEFAULT_PREF_SET.ListsBrightness;
        CurrentPrefSet.DcbBrightness = DEFAULT_PREF_SET.DcbBrightness;
        MainWindowSettings.BackgroundBrightness = DEFAULT_WINDOW_SETTINGS.BackgroundBrightness;
        MainWindowSettings.HoldBarsBrightness = DEFAULT_WINDOW_SETTINGS.HoldBarsBrightness;
        MainWindowSettings.MovementAreasBrightness = DEFAULT_WINDOW_SETTINGS.MovementAreasBrightness;
        MainWindowSettings.TrackBrightness = DEFAULT_WINDOW_SETTINGS.TrackBrightness;
        MainWindowSettings.DataBlocksBrightness = DEFAULT_WINDOW_SETTINGS.DataBlocksBrightness;
        MainWindowSettings.TempMapAreasBrightness = DEFAULT_WINDOW_SETTINGS.TempMapAreasBrightness;
        MainWindowSettings.TempMapTextBrightness = DEFAULT_WINDOW_SETTINGS.TempMapTextBrightness;
        // The event's array is built from the areas before Clear below empties the list. Published
        // after the Clear, it would carry an empty array.
        EventBus.Publish(this, new DbAreasDeleted(MainWindowSettings.DataBlockTraitAreas.Select(a => a.Area).ToArray()), DisplaySettings.EventScope);

        MainWindowSettings.DataBlockTraitAreas.Clear();
        MainWindowSettings.FullDataBlocks = DEFAULT_WINDOW_SETTINGS.FullDataBlocks;
        MainWindowSettings.ShowDataBlocks = DEFAULT_WINDOW_SETTINGS.ShowDataBlocks;
        CurrentPrefSet.DcbCharSize = DEFAULT_PREF_SET.DcbCharSize;
        CurrentPrefSet.CoastSuspendCharSize = DEFAULT_PREF_SET.CoastSuspendCharSize;
        CurrentPrefSet.PreviewAreaCharSize = DEFAULT_PREF_SET.PreviewAreaCharSize;
        MainWindowSettings.DataBlockCharSize = DEFAULT_WINDOW_SETTINGS.DataBlockCharSize;
        MainWindowSettings.TempDataCharSize = DEFAULT_WINDOW_SETTINGS.TempDataCharSize;
        MainWindowSettings.HistoryLength = DEFAULT_WINDOW_SETTINGS.HistoryLength;
        MainWindowSettings.ShowHistory = DEFAULT_WINDOW_SETTINGS.ShowHistory;

        // Each track's show-data-block value for the main window is saved under its AircraftId and
        // then set to null. Two tracks with the same AircraftId make Dictionary.Add throw
        // ArgumentException.
        foreach (var track in mTrackRepository.GetAll())
        {
            trackShowDataBlockSettings.Add(track.AircraftId, track.GetShowDataBlock(MainWindowSettings.Id));
            track.SetShowDataBlock(MainWindowSettings.Id, null);
        }

        // Same save-and-clear for temporary text, keyed by its Id.
        foreach (var tempData in mTempDataRepository.GetAllText())
        {
            tempDataShowDataBlockSettings.Add(tempData.Id, tempData.GetShowDataBlock(MainWindowSettings.Id));
            tempData.SetShowDataBlock(MainWindowSettings.Id, null);
        }

        MainWindowSettings.LeaderDirection = DEFAULT_WINDOW_SETTINGS.LeaderDirection;
        MainWindowSettings.LeaderLength = DEFAULT_WINDOW_SETTINGS.LeaderLength;
        // Range, rotation and center come from the facility configuration and the airport
        // location, not from DEFAULT_WINDOW_SETTINGS.
        MainEngine.SetRange(MainWindowSettings, mDisplayContext.Configuration.DefaultZoomRange);
        MainEngine.SetRotation(MainWindowSettings, mDisplayContext.Configuration.DefaultRotation);
        MainEngine.SetCenter(MainWindowSettings, mDisplayContext.Airport.Location);
        MainWindowSettings.ShowVectorLine = DEFAULT_WINDOW_SETTINGS.ShowVectorLine;

        // The settings capture still lists the deleted insets, and UndoDefault re-adds them from
        // it.
        mWindowManager.DeleteAllInsets();

        CurrentPrefSet.ShowCoastList = DEFAULT_PREF_SET.ShowCoastList;
        DisplaySettings.NightMode = DEFAULT_DISPLAY_SETTINGS.NightMode;
        CurrentPrefSet.PreviewAreaLocation = DEFAULT_PREF_SET.PreviewAreaLocation;
        CurrentPrefSet.CoastListLocation = DEFAULT_PREF_SET.CoastListLocation;
        CurrentPrefSet.AlertMessageLocation = DEFAULT_PREF_SET.AlertMessageLocation;
        CurrentPrefSet.VectorLength = DEFAULT_PREF_SET.VectorLength;
        DisplaySettings.DcbOff = DEFAULT_DISPLAY_SETTINGS.DcbOff;

        // The hub calls run in the background without being awaited here. The method returns
        // before they finish; UndoDefault waits for them before re-inhibiting.
        mPendingInhibitionReset = ClearInhibitedArrivalAlerts();

        // Active positions shrink to the single configured default position; the previous list is
        // kept in the settings capture.
        DisplaySettings.ActivePositionIds.Clear();
        DisplaySettings.ActivePositionIds.Add(mDisplayContext.Configuration.DefaultPositionId);

        // Recorded after the insets are deleted, so the stored window id is whichever window is
        // active at this point. If that window is hidden or gone at undo time, RevertSetting drops
        // the whole Default entry.
        SetStoredSetting(SettingType.Default, new StoredPreDefaultSetting(displaySettings, trackShowDataBlockSettings, tempDataShowDataBlockSettings, positions));
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    /// <summary>
    /// Disables arrival-alert inhibition for each currently inhibited position, one hub call at a
    /// time. ToList copies the ids first, so the repository can change during the awaits without
    /// affecting the loop. A failing call faults the returned task, and the remaining positions are
    /// not sent.
    /// </summary>
    private async Task ClearInhibitedArrivalAlerts()
    {
        foreach (var p in mSafetyLogicConfigurationRepository.GetAllInhibitedArrivalAlertPositionIds().ToList())
        {
            await mNetworkClient.Hub.UpdateAsdexSafetyLogicConfiguration(mDisplayContext.Facility.Id,
                mSafetyLogicConfigurationRepository.GetEnableInhibitArrivalAlertsDto(p, false));
        }
    }

    /// <summary>
    /// Replays the capture stored by ResetDefaults. LastSetting.Value must be a
    /// StoredPreDefaultSetting, or the cast throws InvalidCastException.
    /// </summary>
    private async Task UndoDefault(StoredSetting LastSetting)
    {
        var storedSetting = (StoredPreDefaultSetting)LastSetting.Value;
        var storedDisplaySettings = storedSetting.DisplaySettings;
        var storedPrefSet = storedDisplaySettings.CurrentPrefSet;
        // The capture's first window is taken as the main window; the windows after it are
        // re-added as insets at the end.
        var storedMainWindowSettings = storedPrefSet.Windows[0];

        CurrentPrefSet.ShowCoastList = storedPrefSet.ShowCoastList;
        DisplaySettings.NightMode = storedDisplaySettings.NightMode;
        CurrentPrefSet.CoastSuspendCharSize = storedPrefSet.CoastSuspendCharSize;
        CurrentPrefSet.DcbCharSize = storedPrefSet.DcbCharSize;
        CurrentPrefSet.PreviewAreaCharSize = storedPrefSet.PreviewAreaCharSize;
        CurrentPrefSet.PreviewAreaLocation = storedPrefSet.PreviewAreaLocation;
        CurrentPrefSet.CoastListLocation = storedPrefSet.CoastListLocation;
        CurrentPrefSet.AlertMessageLocation = storedPrefSet.AlertMessageLocation;
        CurrentPrefSet.VectorLength = storedPrefSet.VectorLength;
        DisplaySettings.DcbOff = storedDisplaySettings.DcbOff;

        try
        {
            // Waiting here makes the reset's disable calls finish before the enable calls below go
            // out for the same positions, so a late disable cannot override a re-inhibition. It
            // completes at once if those calls have already ended.
            await mPendingInhibitionReset;
        }
        catch
        {
            // The positions are re-inhibited below regardless of how the reset calls ended.
        }

        // Inhibition is switched back on, one call at a time, for each position that was inhibited
        // before the reset. A failing call throws out of UndoDefault before the settings below are
        // restored.
        foreach (var positionId in storedSetting.InhibitedArrivalAlertPositionIds)
        {
            await mNetworkClient.Hub.UpdateAsdexSafetyLogicConfiguration(mDisplayContext.Facility.Id,
                mSafetyLogicConfigurationRepository.GetEnableInhibitArrivalAlertsDto(positionId, true));
        }

        DisplaySettings.ActivePositionIds.Clear();
        // The list is replaced as a whole, so any position activated after the reset is dropped.
        DisplaySettings.ActivePositionIds.AddRange(storedDisplaySettings.ActivePositionIds);

        CurrentPrefSet.ListsBrightness = storedPrefSet.ListsBrightness;
        CurrentPrefSet.DcbBrightness = storedPrefSet.DcbBrightness;
        MainWindowSettings.BackgroundBrightness = storedMainWindowSettings.BackgroundBrightness;
        MainWindowSettings.HoldBarsBrightness = storedMainWindowSettings.HoldBarsBrightness;
        MainWindowSettings.MovementAreasBrightness = storedMainWindowSettings.MovementAreasBrightness;
        MainWindowSettings.TrackBrightness = storedMainWindowSettings.TrackBrightness;
        MainWindowSettings.DataBlocksBrightness = storedMainWindowSettings.DataBlocksBrightness;
        MainWindowSettings.TempMapAreasBrightness = storedMainWindowSettings.TempMapAreasBrightness;
        MainWindowSettings.TempMapTextBrightness = storedMainWindowSettings.TempMapTextBrightness;

        // Each area is appended to the live list that the reset cleared, and a DbTraitAreaEdited
        // event is raised for it, mirroring the DbAreasDeleted event the reset published.
        foreach (var area in storedMainWindowSettings.DataBlockTraitAreas)
        {
            MainWindowSettings.DataBlockTraitAreas.Add(area);
            EventBus.Publish(this, new DbTraitAreaEdited(area, MainWindowSettings.Id, true), DisplaySettings.EventScope);
        }

        MainWindowSettings.FullDataBlocks = storedMainWindowSettings.FullDataBlocks;
        MainWindowSettings.ShowDataBlocks = storedMainWindowSettings.ShowDataBlocks;
        MainWindowSettings.DataBlockCharSize = storedMainWindowSettings.DataBlockCharSize;
        MainWindowSettings.TempDataCharSize = storedMainWindowSettings.TempDataCharSize;
        MainWindowSettings.HistoryLength = storedMainWindowSettings.HistoryLength;
        MainWindowSettings.ShowHistory = storedMainWindowSettings.ShowHistory;

        // Overrides are restored only for current tracks whose AircraftId was saved. For example,
        // with saved {A: true, B: null} and live tracks B and C, B is set to null, C keeps its
        // value and A is ignored.
        mTrackRepository.GetAll().Where(t => storedSetting.ShowDataBlockTracks.ContainsKey(t.AircraftId)).ToList()
            .ForEach(t => t.SetShowDataBlock(MainWindowSettings.Id, storedSetting.ShowDataBlockTracks[t.AircraftId]));

        // Same rule for temporary text, matched by Id.
        mTempDataRepository.GetAllText().Where(t => storedSetting.ShowDataBlockTempText.ContainsKey(t.Id)).ToList()
            .ForEach(t => t.SetShowDataBlock(MainWindowSettings.Id, storedSetting.ShowDataBlockTempText[t.Id]));

        MainWindowSettings.LeaderDirection = storedMainWindowSettings.LeaderDirection;
        MainWindowSettings.LeaderLength = storedMainWindowSettings.LeaderLength;
        // Range, rotation and center go back through the engine, as they did in the reset.
        MainEngine.SetRange(MainWindowSettings, storedMainWindowSettings.Range);
        MainEngine.SetRotation(MainWindowSettings, storedMainWindowSettings.Rotation);
        MainEngine.SetCenter(MainWindowSettings, storedMainWindowSettings.Center);
        MainWindowSettings.ShowVectorLine = storedMainWindowSettings.ShowVectorLine;

        // Each inset from the capture is added to the pref set's window list and registered with
        // the window manager.
        foreach (var window in storedPrefSet.Windows.Skip(1))
        {
            CurrentPrefSet.Windows.Add(window);
            mWindowManager.AddWindow(window);
        }

        // Undo publishes the same update request again after this returns.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }
}
