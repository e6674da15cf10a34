/*
 * Caches the latest coordination list DTO for each list id at the display's radar facility and
 * announces each change with StarsCoordinationListUpdated in the display's event scope. Signing in
 * subscribes to the facility's coordination topic, and every received DTO replaces the cached one.
 * Signing out cancels the subscription, empties the cache and publishes an update for each former
 * id, so listeners read null and clear their lists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public class CoordinationListRepository : ICoordinationListRepository
{
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly Dictionary<string, StarsCoordinationListDto> mLists = new();
    private readonly StarsDisplayContext mDisplayContext;
    
    public CoordinationListRepository(StarsDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mEntitySubscriptionManager = entitySubscriptionManager;
        mDisplayContext = displayContext;
        
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// async void, so the event bus does not wait for the subscription to be set up.
    /// </summary>
    public async void HandleEvent(DisplaySignedIn a)
    {
        await Subscribe();
    }

    public async void HandleEvent(DisplaySignedOut a)
    {
        if (mSubscription != null)
        {
            await mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }

        // Ids are copied before Clear so that updates can still be published for lists that are
        // now gone.
        var ids = mLists.Select(l => l.Key).ToList();
        mLists.Clear();
        foreach (var id in ids)
        {
            EventBus.Publish(this, new StarsCoordinationListUpdated(id),
                mDisplayContext.EventScope);
        }
    }
    
    private async Task Subscribe()
    {
        mSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<StarsCoordinationListDto>(
                   Topic.StarsCoordination(mDisplayContext.RadarFacility.Id),
                   ReceiveCoordinationLists);
    }

    /// <summary>
    /// A whole DTO replaces the earlier one for its id; nothing is merged.
    /// </summary>
    private void ReceiveCoordinationLists(StarsCoordinationListDto dto)
    {
        mLists[dto.Id] = dto;
        
        EventBus.Publish(this, new StarsCoordinationListUpdated(dto.Id), mDisplayContext.EventScope);
    }

    /// <summary>
    /// Returns null for unknown ids, which includes every id before the first DTO arrives and after
    /// sign-out.
    /// </summary>
    public StarsCoordinationListDto? List(string listId)
    {
        if (mLists.TryGetValue(listId, out var l))
        {
            return l;
        }

        return null;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;
        
        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                // The cancellation task is not awaited, so Dispose returns before it finishes.
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }
        }

        mIsDisposed = true;
    }
}
