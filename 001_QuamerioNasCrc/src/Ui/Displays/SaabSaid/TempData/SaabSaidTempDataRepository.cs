using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;

/// <summary>
/// Manages synchronizing custom temporary map data in a SAAB SAID display.
/// Also used to retrieve temp data objects for rendering.
/// </summary>
public class SaabSaidTempDataRepository : ISaabSaidTempDataRepository, IDisposable
{
    private readonly List<ITempDataObject> mTempData = [];
    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;

    private bool mIsDisposed;
    private EntitySubscription? mTempDataSubscription;

    public SaabSaidTempDataRepository(SaabSaidDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded a)
    {
        // The subscription starts only after the display has loaded, and the topic is chosen by
        // the display's facility ID. The target repository passes its non-critical update handler
        // in the position where null is passed here.
        mTempDataSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<SaabSaidTempDataDto>(Topic.SaabSaidTempData(mDisplayContext.Facility.Id),
            ReceiveTempData, null, DeleteTempData);
    }

    /// <summary>
    /// Handles a disconnected CrcBaseClient event. Clears temp data.
    /// </summary>
    /// <param name="a">The event arguments.</param>
    public void HandleEvent(Disconnected a)
    {
        // Clear temp data on disconnect
        mTempData.Clear();
        // Publish even though the list is now empty, so the renderer stops drawing the cleared
        // objects.
        EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Receives an insert for a <see cref="ITempDataObject"/>.
    /// </summary>
    /// <remarks>
    /// If a temp data object with the same Id exists in the repository, it will be updated.
    /// Otherwise, it will be added.
    /// </remarks>
    /// <param name="dto">The data transfer object for the temp data object.</param>
    private void ReceiveTempData(SaabSaidTempDataDto dto)
    {
        // Map the DTO to a strongly typed object
        ITempDataObject tempData = dto.Type switch
        {
            SaabSaidTempDataType.Text => new TempText(dto),
            _ => new TempArea(dto)
        };

        // Id is the key. An object with a known Id is replaced in place and keeps its position, so
        // the list never holds two objects with the same Id.
        int index = mTempData.FindIndex(t => t.Id == dto.Id);
        if (index != -1)
        {
            // Update the existing temp data
            mTempData[index] = tempData;
        }
        else
        {
            // Add the new temp data
            mTempData.Add(tempData);
        }

        // Every insert or replace requests a temp data redraw.
        EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Adds temp data in response to a local request.
    /// </summary>
    /// <param name="dto">The data transfer object for the temp data object.</param>
    public void AddTempData(SaabSaidTempDataDto dto)
    {
        // A local add takes the same upsert path as server data, so a later server insert with the
        // same Id replaces this object instead of adding a second one.
        ReceiveTempData(dto);
    }

    /// <summary>
    /// Deletes temp data by ID.
    /// </summary>
    /// <param name="tempDataId">The ID of the temp data object to delete.</param>
    public void DeleteTempData(string tempDataId)
    {
        // Removing an unknown Id changes nothing, but a refresh is still published.
        mTempData.RemoveAll(t => t.Id == tempDataId);
        EventBus.Publish(this, RefreshSaabSaidTempDataRequested.Instance, mDisplayContext.EventScope);
    }

    public IEnumerable<ITempDataObject> GetAll()
    {
        // This is the live list. Enumerating it while an event adds or removes items throws.
        return mTempData;
    }

    public IEnumerable<ITempDataObject> GetAllVisible(ISaabSaidTempDataPresetRepository presetRepository)
    {
        // This is evaluated lazily. Hidden objects are always excluded. Objects without a preset
        // are visible unless hidden. Active preset IDs are read again for each object that has a
        // preset, at the time of enumeration.
        return mTempData.Where(d => !d.IsHidden
        && (!d.PresetId.HasValue || presetRepository.GetAllActivePresetsIds().Contains(d.PresetId.Value)));
    }

    public ITempDataObject? GetById(string id)
    {
        return mTempData.Find(d => d.Id == id);
    }

    public IEnumerable<TempArea> GetAllAreas()
    {
        return mTempData.OfType<TempArea>();
    }

    public IEnumerable<TempText> GetAllText()
    {
        return mTempData.OfType<TempText>();
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second Dispose call does nothing.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            // The subscription is null if disposal happens before DisplayLoaded has finished
            // subscribing.
            if (mTempDataSubscription is not null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mTempDataSubscription);
            }

            mTempData.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
