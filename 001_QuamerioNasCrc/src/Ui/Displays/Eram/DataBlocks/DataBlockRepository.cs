/*
 * Keeps the current data blocks for one display, keyed by block Id, in step with a server entity
 * subscription. Event bus handlers subscribe on connection and on a primary position change, and
 * clear the set on disconnect. The subscription then feeds ReceiveDataBlock and DeleteDataBlock,
 * and readers take copies through GetAll and GetByAircraftId.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public class DataBlockRepository : IDataBlockRepository, IDisposable
{
    private readonly EramDisplayContext mDisplayContext;
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly Dictionary<string, BaseDataBlock> mDataBlocks = [];
    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    public DataBlockRepository(EramDisplayContext displayContext, ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;

        EventBus.Register(this);
    }

    public async void HandleEvent(ConnectionInitiated _)
    {
        await Subscribe();
    }

    public void HandleEvent(Disconnected _)
    {
        mDataBlocks.Clear();
    }

    /// <summary>
    /// Secondary position changes are ignored; on a primary change the old sector's blocks are
    /// dropped before subscribing to the new sector's topic.
    /// </summary>
    public async void HandleEvent(ActivePositionChanged evt)
    {
        if (!evt.IsPrimary) return;

        mDataBlocks.Clear();
        await Subscribe();
    }

    private async Task Subscribe()
    {
        // Without an ERAM configuration on the primary position there is no sector id to build the
        // topic from, so nothing is subscribed and mSubscription keeps its earlier value.
        if (mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration == null)
        {
            return;
        }

        // The topic is scoped by facility and sector, and the previous subscription is handed back
        // as replaceOrReuse.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramDataBlockDto>(
            Topic.EramDataBlocks(mSessionManager.CurrentSession.Artcc.Facility.Id, mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration.SectorId),
            ReceiveDataBlock,
            deleteAction: DeleteDataBlock,
            replaceOrReuse: mSubscription);
    }

    private void ReceiveDataBlock(EramDataBlockDto dto)
    {
        // Same Id with the same format updates in place. A new Id or a changed format builds a
        // fresh object, so a PairedLdb that becomes an Fdb loses its local IsDwelled and
        // IsEnhanced state, and no EramFdbUpdated is published for the new block.
        if (mDataBlocks.TryGetValue(dto.Id, out var dataBlock) && dataBlock.Format == dto.Format)
        {
            dataBlock.Update(dto);

            if (dataBlock is Fdb fdb)
            {
                EventBus.Publish(this, new EramFdbUpdated(fdb), mDisplayContext.EventScope);
            }
        }
        else
        {
            mDataBlocks[dto.Id] = dto.Format switch
            {
                EramDataBlockFormat.Fdb => new Fdb(dto),
                EramDataBlockFormat.PairedLdb => new PairedLdb(dto),
                EramDataBlockFormat.Cdb => new Cdb(dto),
                _ => new UnpairedLdb(dto)
            };
        }
    }

    private void DeleteDataBlock(string id)
    {
        mDataBlocks.Remove(id);
    }

    public IReadOnlyCollection<BaseDataBlock> GetAll()
    {
        // Copy to prevent collection modification exceptions
        return mDataBlocks.Values.ToArray();
    }

    public IReadOnlyCollection<BaseDataBlock> GetByAircraftId(string aircraftId)
    {
        // Copy to prevent collection modification exceptions
        return mDataBlocks.Values.Where(db => db.AircraftId == aircraftId).ToList();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);

            // Only a subscription that was actually made is cancelled.
            if (mSubscription != null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
