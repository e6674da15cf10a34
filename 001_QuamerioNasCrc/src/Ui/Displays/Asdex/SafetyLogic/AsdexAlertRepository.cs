/*
 * Stores the ASDE-X alerts pushed by the server for the display's facility and answers queries
 * about them, playing aural alerts when an alert first arrives. It registers on the display's
 * event scope when constructed, subscribes to the facility's alert topic when the display loads,
 * and clears its list when the connection drops. ReceiveAlert inserts or replaces alerts by Id and
 * DeleteAlert removes them. Every query goes through GetAll, which hides alerts whose runways are
 * not enabled by the currently active positions. Dispose unregisters from the event bus and
 * cancels the subscription if one was made.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

/// <summary>
/// AsdexAlertRepository is responsible for storing and providing access to all the alerts received from the server
/// It plays aural alerts for newly received alerts on the enabled runways
/// </summary>
public class AsdexAlertRepository : IAsdexAlertRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly IAsdexAuralAlertManager mAuralAlertManager;
    private readonly List<AsdexAlertDto> mAlerts = [];
    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    public AsdexAlertRepository(
        AsdexDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager,
        IAsdexAuralAlertManager auralAlertManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mAuralAlertManager = auralAlertManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// The subscription is assigned only after the await completes, and Dispose cancels it only
    /// when this field is set.
    /// </summary>
    public async void HandleEvent(DisplayLoaded _)
    {
        mSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<AsdexAlertDto>(
                Topic.AsdexAlerts(mDisplayContext.Facility.Id),
                ReceiveAlert, 
                deleteAction: DeleteAlert);
    }

    public void HandleEvent(Disconnected _)
    {
        mAlerts.Clear();
    }

    private void ReceiveAlert(AsdexAlertDto dto)
    {
        // Alerts are keyed by Id, so a repeated Id replaces the stored alert instead of adding a
        // second one.
        var index = mAlerts.FindIndex(h => h.Id == dto.Id);
        if (index != -1)
        {
            mAlerts[index] = dto;
            return; // No need to play aural alerts again if we've already seen it
        }
        
        mAlerts.Add(dto);
        // An alert with no runway ids passes the runway check; otherwise it must share a runway id
        // with the enabled set, for example RunwayIds ["4L"] against an active position holding
        // "4L-22R", which splits into "4L" and "22R".
        if (dto.PlayAuralAlert && (dto.RunwayIds.Count == 0 || dto.RunwayIds.Intersect(GetEnabledRunwayIds()).Any()))
        {
            mAuralAlertManager.Play(dto.AuralAlerts);
        }
    }

    /// <summary>
    /// Removes every alert with this Id and does nothing when none match.
    /// </summary>
    public void DeleteAlert(string id)
    {
        mAlerts.RemoveAll(a => a.Id == id);
    }

    public IEnumerable<AsdexAlertDto> GetAll()
    {
        // Filter out alerts that aren't for the enabled runways
        return mAlerts
            .Where(a => a.RunwayIds.Count == 0 || a.RunwayIds.Intersect(GetEnabledRunwayIds()).Any())
            .ToList();
    }

    private List<string> GetEnabledRunwayIds()
    {
        // Takes the runways of positions whose Id is in the display settings' active position ids
        // and splits each on "-", so both ends of a runway pair count as enabled; the result can
        // hold duplicates.
        return mDisplayContext.Configuration.Positions
            .Where(p => mDisplayContext.Settings.ActivePositionIds.Contains(p.Id))
            .ToList()
            .SelectMany(p => p.RunwayIds)
            .SelectMany(r => r.Split("-"))
            .ToList();
    }

    public bool AlertInProgress()
    {
        // True when at least one alert passes the enabled-runway filter, so alerts on disabled
        // runways do not count.
        return GetAll().Any();
    }

    public IEnumerable<string> GetAllAlertAircraftIds()
    {
        // An aircraft that is in more than one alert appears once per alert.
        return GetAll().SelectMany(a => a.AircraftIds);
    }
    
    public bool AircraftIsInAlert(string aircraftId)
    {
        return GetAllAlertAircraftIds().Contains(aircraftId);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Guards against repeated disposal; when disposing is false only the flag is set.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            if (mSubscription is not null)
            {
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
            }
            mAlerts.Clear();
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
