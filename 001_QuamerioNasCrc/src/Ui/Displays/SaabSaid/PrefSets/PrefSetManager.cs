/*
 * Loads, saves and deletes SAAB SAID preference sets through the repository for the display's
 * facility, and keeps the display's current set and windows in step. The current set is read
 * through the display settings on every access, so assigning DisplaySettings.CurrentPrefSet in
 * LoadById switches the set for all readers. The constructor registers on the event bus to hear
 * operating initials changes, and Dispose unregisters. Saving and deleting publish
 * SaabSaidPrefSetsUpdated; loading republishes trait areas and then asks for a selection change
 * and a redraw.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Serilog;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;

/// <summary>
/// Loads and saves the preference sets of one SAAB SAID display. Ids are the operating initials
/// followed by a two-digit slot from 01 to 32.
/// </summary>
public class PrefSetManager : IPrefSetManager, IDisposable
{
    /// <summary>
    /// Slots run from 1 to 32, giving ids such as AB01 through AB32.
    /// </summary>
    private const int MAX_PREF_SETS = 32;

    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IPrefSetRepository mPrefSetRepository;
    private readonly ISaabSaidWindowManager mWindowManager;
    private bool mIsDisposed;

    private SaabSaidDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;
    private string FacilityId => mDisplayContext.Facility.Id;

    public PrefSetManager(SaabSaidDisplayContext displayContext, IPrefSetRepository prefSetRepository, ISaabSaidWindowManager windowManager)
    {
        mDisplayContext = displayContext;
        mPrefSetRepository = prefSetRepository;
        mWindowManager = windowManager;

        // Registering here is why Dispose must run to unregister.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    /// <summary>
    /// New initials detach the current set from its id, so a later save cannot overwrite another
    /// operator's set.
    /// </summary>
    public void HandleEvent(SaabSaidOperatingInitialsUpdated _)
    {
        CurrentPrefSet.Id = null;
    }

    public List<PrefSet> LoadAll() => mPrefSetRepository.LoadAll(FacilityId);

    public void LoadById(string id)
    {
        try
        {
            // Insets are deleted before the new set loads, so windows of the old set do not remain
            // beside the new ones.
            mWindowManager.DeleteAllInsets();

            DisplaySettings.CurrentPrefSet = mPrefSetRepository.LoadById(FacilityId, id);
            var mainWindow = mWindowManager.MainWindow;
            // Windows[0] is the main window's settings. The rest become insets below.
            var mainSettings = CurrentPrefSet.Windows[0];
            mainWindow.Settings = mainSettings;

            // Replacing the settings object does not move the view, so the engine is told.
            mainWindow.Engine?.SetRange(mainSettings, mainSettings.Range);
            mainWindow.Engine?.SetRotation(mainSettings, mainSettings.Rotation);
            mainWindow.Engine?.SetCenter(mainSettings, mainSettings.Center);

            // Skip(1) because the main window is reused, not added again.
            CurrentPrefSet.Windows.Skip(1).ToList().ForEach(mWindowManager.AddWindow);

            foreach (var window in CurrentPrefSet.Windows)
            {
                foreach (var area in window.DataBlockTraitAreas)
                {
                    // Every trait area of every window, the main one included, is republished with
                    // the flag true.
                    EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(area, window.Id, true), DisplaySettings.EventScope);
                }
            }

            EventBus.Publish(this, SelectedPrefSetChanged.Instance, DisplaySettings.EventScope);
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }
        catch (Exception e)
        {
            // Any failure is logged and not rethrown. Steps already done, such as deleted insets,
            // stay done.
            Log.Error(e, "Failed to load SAAB SAID pref set {Id}", id);
        }
    }

    /// <summary>
    /// Reads every set of the facility from the repository on each call.
    /// </summary>
    public bool DoesPrefSetExist(string id) => LoadAll().Exists(p => p.Id == id);

    /// <summary>
    /// Returns an empty string when every slot of the current initials is taken.
    /// </summary>
    public string GetNextAvailableId()
    {
        var prefSets = LoadAll();
        for (var index = 1; index <= MAX_PREF_SETS; index++)
        {
            // Returns the first free slot for the current initials. With AB01 and AB02 taken it
            // gives AB03; sets with other initials do not block a slot.
            if (!prefSets.Exists(p => p.OperatingInitials == DisplaySettings.OperatingInitials && p.Index == index))
            {
                // D2 pads to two digits, so 3 becomes "03".
                return $"{DisplaySettings.OperatingInitials}{index:D2}";
            }
        }

        return "";
    }

    /// <summary>
    /// The stored pin for the current initials is compared with string equality.
    /// </summary>
    public bool PinIsValid(string pin) => mPrefSetRepository.LoadPin(FacilityId, DisplaySettings.OperatingInitials) == pin;

    public void SetPin(string pin) => mPrefSetRepository.SavePin(FacilityId, DisplaySettings.OperatingInitials, pin);

    public void SaveCurrentAs(string id, string title)
    {
        // The current set takes the id and title before saving, so after saving it is tied to that
        // id.
        CurrentPrefSet.Id = id;
        CurrentPrefSet.Title = title;
        mPrefSetRepository.Save(FacilityId, CurrentPrefSet);
        EventBus.Publish(this, SaabSaidPrefSetsUpdated.Instance, DisplaySettings.EventScope);
    }

    public string? GetTitle(string id) => LoadAll().Find(p => p.Id == id)?.Title;

    public void Delete(string id)
    {
        // Deleting the current set's id detaches it, but its contents stay on the display.
        if (CurrentPrefSet.Id == id)
        {
            CurrentPrefSet.Id = null;
            CurrentPrefSet.Title = null;
        }

        mPrefSetRepository.Delete(FacilityId, id);
        EventBus.Publish(this, SaabSaidPrefSetsUpdated.Instance, DisplaySettings.EventScope);
    }

    public void Dispose()
    {
        // The guard makes the unregistration happen once, however often Dispose is called.
        if (!mIsDisposed)
        {
            EventBus.Unregister(this);
            mIsDisposed = true;
        }

        GC.SuppressFinalize(this);
    }
}
