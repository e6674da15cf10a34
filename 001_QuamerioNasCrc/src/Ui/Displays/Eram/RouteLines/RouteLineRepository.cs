/*
 * Keeps an in-memory copy of ERAM route lines keyed by aircraft id, fed by a server entity
 * subscription. The subscription is made on connection and again whenever the primary position
 * changes. Its topic is built from the facility id and the primary position's ERAM sector. Updates
 * overwrite the entry for their aircraft, deletes remove it, and disconnecting clears the whole
 * copy.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.RouteLines;

/// <summary>
/// The route lines the server sends for the primary position's sector, one per aircraft.
/// </summary>
public class RouteLineRepository : IRouteLineRepository, IDisposable
{
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly Dictionary<string, EramRouteLineDto> mRouteLines = [];
    private EntitySubscription? mSubscription;
    private bool mIsDisposed;

    public RouteLineRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this);
    }

    public async void HandleEvent(ConnectionInitiated _) => await Subscribe();

    public async void HandleEvent(ActivePositionChanged evt)
    {
        if (!evt.IsPrimary)
            return;

        // Clearing before resubscribing keeps the old sector's lines from lingering under the new
        // sector.
        mRouteLines.Clear();
        await Subscribe();
    }

    public void HandleEvent(Disconnected _) => mRouteLines.Clear();

    private async Task Subscribe()
    {
        // Without a primary position that has an ERAM configuration, nothing is subscribed and
        // mSubscription is left unchanged.
        if (mSessionManager.CurrentSession.PrimaryPosition?.EramConfiguration is not { } eramConfiguration)
            return;

        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramRouteLineDto>(
            new Topic(TopicCategory.EramRouteLines, mSessionManager.CurrentSession.Artcc.Facility.Id, eramConfiguration.SectorId),
            routeLine => mRouteLines[routeLine.AircraftId] = routeLine,
            deleteAction: aircraftId => mRouteLines.Remove(aircraftId),
            replaceOrReuse: mSubscription);
    }

    /// <summary>
    /// Returns a copy of the values as they are at the time of the call, so callers can enumerate
    /// it while updates keep changing the dictionary.
    /// </summary>
    public IEnumerable<EramRouteLineDto> GetAll() => mRouteLines.Values.ToList();

    public void Dispose()
    {
        if (mIsDisposed)
            return;

        EventBus.Unregister(this);
        if (mSubscription != null)
            mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);

        mIsDisposed = true;
        GC.SuppressFinalize(this);
    }
}
