/*
 * Keeps an in-memory list of temp-data presets for the display's facility. The list is filled by
 * an entity subscription that starts once the display has loaded. Each received or deleted preset,
 * and each disconnect, publishes a refresh request in the display's event scope, so dependants
 * re-read the presets through the getters. Dispose unregisters from the event bus, cancels the
 * subscription if one was obtained, and empties the list.
 */
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using System.Linq;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

public class SaabSaidTempDataPresetRepository : ISaabSaidTempDataPresetRepository, IDisposable
{
    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly List<SaabSaidTempDataPresetDto> mPresets = [];

    public SaabSaidTempDataPresetRepository(
        SaabSaidDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Subscribes to the facility's preset topic with ReceivePreset for incoming entities and
    /// DeletePreset for removals. The handle is stored only after the await completes, so a Dispose
    /// before then has no subscription to cancel.
    /// </summary>
    public async void HandleEvent(DisplayLoaded a)
    {
        mPresetSubscription = await mEntitySubscriptionManager.SubscribeToEntities<SaabSaidTempDataPresetDto>(
            Topic.SaabSaidTempDataPresets(mDisplayContext.Facility.Id),
            ReceivePreset,
            null,
            DeletePreset);
    }

    public void HandleEvent(Disconnected a)
    {
        // Drops every cached preset and requests a refresh, so views no longer show data from the
        // lost connection.
        mPresets.Clear();
        EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
    }

    private void ReceivePreset(SaabSaidTempDataPresetDto dto)
    {
        // Upsert preset
        var index = mPresets.FindIndex(p => p.Id == dto.Id);
        if (index != -1) mPresets[index] = dto;
        else mPresets.Add(dto);

        EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
    }

    private void DeletePreset(string presetId)
    {
        // The removal key arrives as text. A key that does not parse as an int removes nothing and
        // publishes no refresh.
        if (int.TryParse(presetId, out var presetIdInt))
        {
            mPresets.RemoveAll(p => p.Id == presetIdInt);
            EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
        }
    }

    public IEnumerable<SaabSaidTempDataPresetDto> GetAll()
    {
        // Returns the live list rather than a copy, so later receives and deletes show through to
        // callers.
        return mPresets;
    }

    public SaabSaidTempDataPresetDto GetById(int id)
    {
        // Gives the type's default when no preset has this id.
        return mPresets.Find(p => p.Id == id);
    }

    public IEnumerable<int> GetAllActivePresetsIds()
    {
        // Deferred LINQ query: it reads the list when it is enumerated, not when this method is
        // called.
        return mPresets.Where(p => p.IsActive)
            .Select(p => p.Id);
    }

    private EntitySubscription mPresetSubscription;
    private bool mIsDisposed;

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mPresetSubscription != null) mEntitySubscriptionManager.CancelEntitySubscription(mPresetSubscription);
            mPresets.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

}
