/*
 * Manages the display's current pref set, held in DisplaySettings.CurrentPrefSet. It loads sets
 * from the repository, keyed by ARTCC and facility, and saves, copies, deletes or temporarily
 * snapshots the current set. A facility change replaces the current set with a default. Every load
 * or restore assigns the current set and then publishes SelectedPrefSetChanged in the display's
 * event scope, while save-as and delete publish their events without a scope. The instance
 * registers on the event bus when constructed and must be disposed to unregister.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

public class PrefSetManager : IPrefSetManager, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Snapshot written by StoreCurrent and consumed once by RestoreLast; null when nothing is
    /// pending.
    /// </summary>
    private PrefSet mRestoreToPrefSet;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly IPrefSetRepository mPrefSetRepository;

    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private int EventScope => DisplaySettings.EventScope;
    private string FacilityId => mDisplayContext.PhysicalFacility.Id;

    public PrefSetManager(
        StarsDisplayContext displayContext,
        IPrefSetRepository prefSetRepository
    )
    {
        mDisplayContext = displayContext;
        mPrefSetRepository = prefSetRepository;
        // Registers under the event scope as read at construction time; Dispose removes the
        // registration.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    /// <summary>
    /// A facility change drops the current set, including any unsaved edits, for a fresh default
    /// centred on the visibility center.
    /// </summary>
    public void HandleEvent(StarsFacilityChanged a)
    {
        LoadDefault();
    }

    public List<PrefSet> LoadAll()
    {
        return mPrefSetRepository.LoadAll(mDisplayContext.Artcc.Id, FacilityId);
    }

    public void LoadById(string id)
    {
        // Illegal pref set errors reach the caller; any other failure is only logged, leaving the
        // current set unchanged and publishing no event.
        try
        {
            DisplaySettings.CurrentPrefSet = mPrefSetRepository.LoadById(mDisplayContext.Artcc.Id, FacilityId, id);
            EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
        }
        catch (StarsIllegalPrefSetException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to load pref set");
        }
    }

    public void LoadByIndex(int index)
    {
        // Same error handling as LoadById.
        try
        {
            DisplaySettings.CurrentPrefSet = mPrefSetRepository.LoadByIndex(mDisplayContext.Artcc.Id, FacilityId, index);
            EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
        }
        catch (StarsIllegalPrefSetException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to load pref set");
        }
    }

    public void LoadByName(string name)
    {
        // Same error handling as LoadById.
        try
        {
            DisplaySettings.CurrentPrefSet = mPrefSetRepository.LoadByName(mDisplayContext.Artcc.Id, FacilityId, name);
            EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
        }
        catch (StarsIllegalPrefSetException)
        {
            throw;
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to load pref set");
        }
    }

    public void LoadDefault()
    {
        DisplaySettings.CurrentPrefSet = CreateDefaultPrefSet();
        EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
    }

    private PrefSet CreateDefaultPrefSet()
    {
        // Only DisplayCenter is set; every other property keeps PrefSet's initial value.
        return new PrefSet
        {
            DisplayCenter = mDisplayContext.VisibilityCenter,
        };
    }

    public bool PrefSetExistsByName(string name)
    {
        return mPrefSetRepository.PrefSetExistsByName(mDisplayContext.Artcc.Id, FacilityId, name);
    }

    public void SaveCurrent()
    {
        // The stored set is overwritten in place, so an ID and a name are required; a set cleared
        // by DeleteCurrent has neither and throws here.
        if (DisplaySettings.CurrentPrefSet.Id == null)
        {
            throw new ApplicationException("Tried to save current pref set but its ID is null.");
        }

        if (DisplaySettings.CurrentPrefSet.Name == null)
        {
            throw new ApplicationException("Tried to save current pref set but its name is null.");
        }

        mPrefSetRepository.Save(FacilityId, DisplaySettings.CurrentPrefSet);
    }

    public void SaveCurrentAs(string newName)
    {
        var prefSetCopy = DisplaySettings.CurrentPrefSet.CloneJson();
        prefSetCopy.Name = newName;
        // A new GUID means saving under a new name never overwrites the set it was copied from.
        prefSetCopy.Id = Guid.NewGuid().ToString();
        // The repository and the display each get their own copy, so later edits to the displayed
        // set do not change the saved object.
        DisplaySettings.CurrentPrefSet = prefSetCopy.CloneJson();
        mPrefSetRepository.Save(FacilityId, prefSetCopy);
        EventBus.Publish(this, new StarsPrefSetCreated(FacilityId));
    }

    public void StoreCurrent()
    {
        // A set without an ID is not snapshotted, and any earlier snapshot stays pending.
        if (DisplaySettings.CurrentPrefSet.Id == null)
        {
            return;
        }

        mRestoreToPrefSet = DisplaySettings.CurrentPrefSet.CloneJson();
    }

    public void RestoreLast()
    {
        if (mRestoreToPrefSet == null)
        {
            return;
        }

        // Restores a copy so the display never shares the snapshot, then clears it so a second
        // call does nothing.
        DisplaySettings.CurrentPrefSet = mRestoreToPrefSet!.CloneJson();
        mRestoreToPrefSet = null;
        EventBus.Publish(this, SelectedPrefSetChanged.Instance, EventScope);
    }

    public void DeleteCurrent()
    {
        if (DisplaySettings.CurrentPrefSet.Id == null)
        {
            throw new ApplicationException("Tried to delete current pref set but its ID is null.");
        }

        var setId = DisplaySettings.CurrentPrefSet.Id;
        mPrefSetRepository.Delete(FacilityId, setId);
        // The set stays on screen but loses its identity, so SaveCurrent then throws while
        // SaveCurrentAs can store it under a new ID.
        DisplaySettings.CurrentPrefSet.Id = null;
        DisplaySettings.CurrentPrefSet.Name = null;
        EventBus.Publish(this, new StarsPrefSetDeleted(FacilityId, setId));
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls are ignored; unregistering happens only on the disposing path.
        if (mIsDisposed) return;

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
