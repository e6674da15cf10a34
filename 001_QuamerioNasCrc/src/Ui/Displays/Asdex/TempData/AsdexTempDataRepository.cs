/*
 * Mirrors the airport's temp data objects from a server subscription into a local list of TempText
 * and TempArea objects, and also accepts adds and deletes from callers on this display. Every
 * change publishes a redraw request on the display's event scope. The constructor's bus
 * registration lets DisplayLoaded open the subscription and lets Disconnected empty the list. Each
 * object's IsHidden flag is local state that survives server updates, and whether an object shows
 * also depends on the preset repository's active ids.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;

/// <summary>
/// The temporary map data (text and closed or restricted areas) of the display's airport, from the
/// server's feed and from this display. Each change asks the temp data element to redraw.
/// </summary>
public class AsdexTempDataRepository : IAsdexTempDataRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    /// <summary>
    /// Holds texts and areas together. AddTempData is the only method that adds to it and keeps at
    /// most one object per id.
    /// </summary>
    private readonly List<ITempDataObject> mTempData = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public AsdexTempDataRepository(AsdexDisplayContext displayContext, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<AsdexTempDataDto>(
            Topic.AsdexTempData(mDisplayContext.Facility.Id), AddTempData, null, DeleteTempData, mSubscription);
    }

    public void HandleEvent(Disconnected _)
    {
        mTempData.Clear();
        RequestRefresh();
    }

    /// <summary>
    /// An object with a known id is replaced where it stands; the replacement keeps whether it was
    /// hidden here.
    /// </summary>
    public void AddTempData(AsdexTempDataDto dto)
    {
        // Every type other than Text becomes a TempArea, so all non-text kinds share one class.
        ITempDataObject tempData = dto.Type == TempDataType.Text ? new TempText(dto) : new TempArea(dto);
        var index = mTempData.FindIndex(t => t.Id == dto.Id);
        if (index == -1)
        {
            mTempData.Add(tempData);
        }
        else
        {
            // The new object is built from the DTO, which carries no hidden flag, so the flag is
            // copied over. Without this copy a server edit would show again an item that was
            // hidden here.
            tempData.IsHidden = mTempData[index].IsHidden;
            mTempData[index] = tempData;
        }

        RequestRefresh();
    }

    public void DeleteTempData(string tempDataId)
    {
        // Removes every entry with this id. An unknown id removes nothing but still requests a
        // redraw.
        mTempData.RemoveAll(t => t.Id == tempDataId);
        RequestRefresh();
    }

    public IEnumerable<ITempDataObject> GetAll() => mTempData;

    /// <summary>
    /// An object shows when it is not hidden here and either has no preset or its preset is active.
    /// For example, PresetId 3 shows when the active ids are {1, 3} and does not show when they are
    /// {1}. The active ids are queried again for each object tested.
    /// </summary>
    public IEnumerable<ITempDataObject> GetAllVisible(IAsdexTempDataPresetRepository presetRepository) =>
        mTempData.Where(t => !t.IsHidden && (t.PresetId is not { } presetId || presetRepository.GetAllActivePresetsIds().Contains(presetId)));

    public ITempDataObject? GetById(string id) => mTempData.Find(t => t.Id == id);

    /// <summary>
    /// Only AddTempData fills the list and it creates only these two types, so GetAllAreas and
    /// GetAllText between them return every object.
    /// </summary>
    public IEnumerable<TempArea> GetAllAreas() => mTempData.OfType<TempArea>();

    public IEnumerable<TempText> GetAllText() => mTempData.OfType<TempText>();

    private void RequestRefresh() => EventBus.Publish(this, RefreshTempDataRequested.Instance, mDisplayContext.EventScope);

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription != null)
            {
                // The subscription is cancelled only if DisplayLoaded stored one before disposal.
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }

            mTempData.Clear();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
