/*
 * Keeps a local list of the airport's temp data presets in step with a server subscription, and
 * after each change asks the display, on its own event scope, to redraw temp data. The constructor
 * registers the object on the display's event bus. DisplayLoaded then opens the subscription,
 * whose add and delete callbacks update the list by id, and Disconnected empties the list. Readers
 * get the live list rather than a snapshot, so active flags are read as they stand at the moment
 * of use.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

/// <summary>
/// The temp data sets of the display's airport, from the server's feed. Data in a set shows only
/// while the set is active.
/// </summary>
public class AsdexTempDataPresetRepository : IAsdexTempDataPresetRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    /// <summary>
    /// ReceivePreset replaces an entry that has a matching id, so adds from the feed keep at most
    /// one entry per id.
    /// </summary>
    private readonly List<AsdexTempDataPresetDto> mPresets = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public AsdexTempDataPresetRepository(AsdexDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        // Any earlier subscription goes in as the last argument, and the third callback slot is
        // null. Only ReceivePreset and DeletePreset change the list from the feed.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<AsdexTempDataPresetDto>(
            Topic.AsdexTempDataPresets(mDisplayContext.Facility.Id), ReceivePreset, null, DeletePreset, mSubscription);
    }

    public void HandleEvent(Disconnected _)
    {
        // Presets from the lost connection stop showing at once and stay gone until the feed sends
        // presets again.
        mPresets.Clear();
        RequestRefresh();
    }

    private void ReceivePreset(AsdexTempDataPresetDto dto)
    {
        // An upsert by id: a preset with Id 7 already at index 2 is overwritten at index 2, so the
        // list keeps its order.
        var index = mPresets.FindIndex(p => p.Id == dto.Id);
        if (index == -1)
        {
            mPresets.Add(dto);
        }
        else
        {
            mPresets[index] = dto;
        }

        RequestRefresh();
    }

    private void DeletePreset(string id)
    {
        // Preset ids are ints but arrive here as strings. An id that does not parse removes
        // nothing and requests no redraw.
        if (int.TryParse(id, out var presetId))
        {
            mPresets.RemoveAll(p => p.Id == presetId);
            RequestRefresh();
        }
    }

    public IEnumerable<AsdexTempDataPresetDto> GetAll() => mPresets;

    public AsdexTempDataPresetDto? GetById(int id) => mPresets.Find(p => p.Id == id);

    /// <summary>
    /// This is a deferred query, so each enumeration reads the list and the IsActive flags as they
    /// are at that moment.
    /// </summary>
    public IEnumerable<int> GetAllActivePresetsIds() => mPresets.Where(p => p.IsActive).Select(p => p.Id);

    private void RequestRefresh() => EventBus.Publish(this, RefreshTempDataRequested.Instance, mDisplayContext.EventScope);

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Leaving the bus first means no later event refills the list being torn down. The
            // subscription is cancelled only if DisplayLoaded got as far as storing one.
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }

            mPresets.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
