/*
 * Keeps the ASDE-X hold bars the server publishes for the display's facility. It registers on the
 * display's event scope at construction, subscribes to the facility's hold bar topic once the
 * display loads, and empties its list on disconnect. Each received hold bar is inserted or
 * replaces an existing one with the same Id; no delete action is passed, so entries leave only on
 * disconnect or dispose. Dispose unregisters and cancels the subscription if it was set.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

/// <summary>
/// AsdexHoldBarsRepository is responsible for storing and providing access to all the hold bars
/// </summary>
public class AsdexHoldBarsRepository : IAsdexHoldBarsRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly List<AsdexHoldBarDto> mHoldBars = [];
    private bool mIsDisposed;
    private EntitySubscription? mConfigurationSubscription;

    public AsdexHoldBarsRepository(
        AsdexDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        // Assigned only after the await finishes; Dispose cancels the subscription only when this
        // field is non-null.
        mConfigurationSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<AsdexHoldBarDto>(Topic.AsdexHoldBars(mDisplayContext.Facility.Id),  ReceiveHoldBar);
    }

    public void HandleEvent(Disconnected _)
    {
        mHoldBars.Clear();
    }

    private void ReceiveHoldBar(AsdexHoldBarDto dto)
    {
        // Matching by Id means an updated hold bar overwrites the earlier copy and the list never
        // holds two with the same Id.
        var index = mHoldBars.FindIndex(h => h.Id == dto.Id);
        if (index != -1)
        {
            mHoldBars[index] = dto;
            return;
        }
        
        mHoldBars.Add(dto);
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so callers see hold bars received after the
    /// call.
    /// </summary>
    public IEnumerable<AsdexHoldBarDto> GetAll() => mHoldBars;

    protected virtual void Dispose(bool disposing)
    {
        // Repeated calls return early; a non-disposing call only marks the object disposed.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mConfigurationSubscription is not null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mConfigurationSubscription);
            }
            mHoldBars.Clear();
        }

        mIsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
