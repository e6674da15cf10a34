/*
 * Mirrors the hub's flight plans for the current session's ARTCC in a dictionary keyed by aircraft
 * id. Starting a session subscribes through the entity subscription manager. Its receive and
 * delete callbacks update the dictionary and publish FlightPlanReceived or FlightPlanDeleted. A
 * disconnect removes every plan and raises a delete event for each. Lookups return null when
 * nothing matches.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.FlightPlans;

/// <summary>
/// Keeps the flight plans the hub publishes for the profile's ARTCC, keyed by aircraft id.
/// </summary>
public class FlightPlanRepository : IFlightPlanRepository, IDisposable
{
    private readonly Dictionary<string, FlightPlan> mFlightPlans = new();
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private EntitySubscription? mSubscription;

    public FlightPlanRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this);
    }

    public async void HandleEvent(ClientSessionStarted _)
    {
        // The previous subscription is passed as replaceOrReuse each time a new session starts.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<FlightPlan>(
            new Topic(TopicCategory.FlightPlans, mSessionManager.CurrentSession.Profile.ArtccId),
            ReceiveFlightPlan, deleteAction: DeleteFlightPlan, replaceOrReuse: mSubscription);
    }

    public void HandleEvent(Disconnected _)
    {
        // The keys are copied first because DeleteFlightPlan removes entries while this loop runs.
        foreach (var aircraftId in mFlightPlans.Keys.ToList())
        {
            DeleteFlightPlan(aircraftId);
        }
    }

    public FlightPlan Get(string aircraftId) => mFlightPlans.GetValueOrDefault(aircraftId)!;

    public List<FlightPlan> GetAll() => mFlightPlans.Values.ToList();

    public bool Exists(string aircraftId) => mFlightPlans.ContainsKey(aircraftId);

    /// <summary>
    /// Returns the first match in dictionary order if several plans share a CID.
    /// </summary>
    public FlightPlan FindByCid(string cid) => mFlightPlans.Values.FirstOrDefault(f => f.Cid == cid)!;

    public FlightPlan FindByBeaconCode(int beaconCode) => mFlightPlans.Values.FirstOrDefault(f => f.AssignedBeaconCode == beaconCode)!;

    private void ReceiveFlightPlan(FlightPlan flightPlan)
    {
        // A plan for an aircraft id that is already held replaces the old one and still publishes
        // FlightPlanReceived.
        mFlightPlans[flightPlan.AircraftId] = flightPlan;
        EventBus.Publish(this, new FlightPlanReceived(flightPlan));
    }

    private void DeleteFlightPlan(string aircraftId)
    {
        // Publishes only when the id was held, so an unknown or repeated delete raises no event.
        if (mFlightPlans.Remove(aircraftId))
        {
            EventBus.Publish(this, new FlightPlanDeleted(aircraftId));
        }
    }

    public void Dispose()
    {
        EventBus.Unregister(this);
        GC.SuppressFinalize(this);
    }
}
