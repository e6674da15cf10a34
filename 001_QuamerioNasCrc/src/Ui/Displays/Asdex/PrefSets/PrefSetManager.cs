/*
 * Manages ASDEX preference sets for the current facility and operating initials, handing storage
 * to an IPrefSetRepository and applying loaded sets through the window manager. The private
 * properties resolve settings, facility and main window on every access, so after LoadById
 * replaces CurrentPrefSet they read from the new set. Loading, saving and deleting announce their
 * results on the EventBus within the display's event scope. The instance stays registered on that
 * bus until Dispose.
 */
using System;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;

public class PrefSetManager : IPrefSetManager, IDisposable
{
    private bool mIsDisposed;
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IPrefSetRepository mPrefSetRepository;
    private readonly IAsdexWindowManager mWindowManager;

    private AsdexDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;
    private int EventScope => DisplaySettings.EventScope;
    private string FacilityId => mDisplayContext.Facility.Id;
    private AsdexWindowSettings MainWindowSettings => mWindowManager.MainWindow.Settings;
    private DisplayEngine MainEngine => mWindowManager.MainWindow.Engine;

    public PrefSetManager(AsdexDisplayContext displayContext, IPrefSetRepository prefSetRepository, IAsdexWindowManager windowManager)
    {
        mDisplayContext = displayContext;
        mPrefSetRepository = prefSetRepository;
        mWindowManager = windowManager;

        // The scope is read from settings once, at construction; only Dispose removes this
        // registration.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    [EventHandler]
    public void HandleEvent(AsdexOperatingInitialsUpdated _)
    {
        // When the operating initials change, the current set's Id is cleared, so a later Delete
        // of its old id no longer matches it.
        CurrentPrefSet.Id = null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag turns repeated Dispose calls into no-ops, so Unregister runs at most once.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    #region IPrefSetManager implementation

    public System.Collections.Generic.List<PrefSet> LoadAll() => mPrefSetRepository.LoadAll(FacilityId);

    public void LoadById(string id)
    {
        try
        {
            // Insets are removed before loading, so windows from the previous set do not stay
            // alongside the ones added below.
            mWindowManager.DeleteAllInsets();

            DisplaySettings.CurrentPrefSet = mPrefSetRepository.LoadById(FacilityId, id);
            // The first entry of Windows becomes the main window; every later entry is handed to
            // AddWindow below.
            mWindowManager.MainWindow.Settings = CurrentPrefSet.Windows[0];

            // After the main window's settings are swapped, the engine gets that set's range, then
            // its rotation, then its center.
            MainEngine.SetRange(MainWindowSettings, MainWindowSettings.Range);
            MainEngine.SetRotation(MainWindowSettings, MainWindowSettings.Rotation);
            MainEngine.SetCenter(MainWindowSettings, MainWindowSettings.Center);

            CurrentPrefSet.Windows.Skip(1).ToList().ForEach(w => mWindowManager.AddWindow(w));

            // Every trait area of every window, including the main window, is published as edited,
            // one event per area.
            foreach (var window in DisplaySettings.CurrentPrefSet.Windows)
            {
                foreach (var datablockTraitArea in window.DataBlockTraitAreas)
                {
                    EventBus.Publish(this, new DbTraitAreaEdited(datablockTraitArea, window.Id, true), DisplaySettings.EventScope);
                }
            }

            EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
            EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
        }
        catch (Exception e)
        {
            // Any failure, including the repository's not-found exception, is logged and not
            // rethrown, and steps that already ran are not undone.
            Serilog.Log.Error(e, "Failed to load pref set");
        }
    }

    public bool DoesPrefSetExist(string id) => LoadAll().Exists(p => p.Id == id);

    /// <summary>
    /// Finds the lowest index from 1 to 32 that is unused for the current initials. For example,
    /// with initials AB and indices 1 and 2 taken, it returns AB03, zero-padded to two digits. If
    /// all 32 are taken, it returns an empty string.
    /// </summary>
    public string GetNextAvailableId()
    {
        var prefSets = LoadAll();
        var index = 1;
        while (prefSets.Exists(p => p.OperatingInitials == DisplaySettings.OperatingInitials && p.Index == index))
        {
            index++;
            if (index > 32)
            {
                return "";
            }
        }

        return $"{DisplaySettings.OperatingInitials}{index:D2}";
    }

    /// <summary>
    /// Initials with no stored PIN are given the repository default, so a first check passes only
    /// with that default.
    /// </summary>
    public bool PinIsValid(string pin) => mPrefSetRepository.LoadPin(FacilityId, DisplaySettings.OperatingInitials) == pin;

    /// <summary>
    /// The repository rejects initials it has not loaded yet, so a LoadPin call, such as the one
    /// PinIsValid makes, must come first.
    /// </summary>
    public void SetPin(string pin) => mPrefSetRepository.SavePin(FacilityId, DisplaySettings.OperatingInitials, pin);

    public void SaveCurrentAs(string id, string title)
    {
        // Id and Title are written onto the live current set, so the displayed set becomes the
        // stored entry. Any stored entry with the same id is replaced.
        CurrentPrefSet.Id = id;
        CurrentPrefSet.Title = title;
        mPrefSetRepository.Save(FacilityId, CurrentPrefSet);
        EventBus.Publish(this, AsdexPrefSetsUpdated.Instance, EventScope);
    }

    public string? GetTitle(string id) => LoadAll().Find(p => p.Id == id)?.Title;

    public void Delete(string id)
    {
        // Deleting the displayed set also detaches it, so its Id and Title no longer name a
        // removed entry.
        if (CurrentPrefSet.Id == id)
        {
            CurrentPrefSet.Id = null;
            CurrentPrefSet.Title = null;
        }
        mPrefSetRepository.Delete(FacilityId, id);
        EventBus.Publish(this, AsdexPrefSetsUpdated.Instance, EventScope);
    }

    #endregion
}
