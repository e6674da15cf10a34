/*
 * Holds the safety logic configuration the server publishes for the display's facility: the
 * runways with their areas and closed state, the active runway configuration, and the positions
 * whose arrival alerts are inhibited. It registers on the display's event scope, subscribes when
 * the display loads, and resets everything on disconnect. The Get…Dto methods build a full
 * configuration DTO with a single change applied to copies of the lists they alter, leaving the
 * stored state untouched; that state changes only when a configuration arrives through
 * ReceiveConfiguration.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;

/// <summary>
/// AsdexSafetyLogicConfigurationRepository is responsible for storing and providing access to anything the safety logic processor needs
/// </summary>
public class AsdexSafetyLogicConfigurationRepository : IAsdexSafetyLogicConfigurationRepository, IDisposable
{
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly List<AsdexRunwayDto> mRunways = [];
    private readonly List<string> mInhibitedArrivalAlertPositionIds = [];
    /// <summary>
    /// Replaced by Disconnected with a new default instance and by ReceiveConfiguration when the
    /// received id matches a known configuration.
    /// </summary>
    private AsdexRunwayConfiguration mRunwayConfiguration = new(); // The "None" runway configuration
    private bool mIsDisposed;
    private EntitySubscription? mConfigurationSubscription;

    public AsdexSafetyLogicConfigurationRepository(
        AsdexDisplayContext displayContext,
        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mDisplayContext = displayContext;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public async void HandleEvent(DisplayLoaded _)
    {
        // Set only once the await completes; Dispose cancels it only if it is non-null.
        mConfigurationSubscription = await mEntitySubscriptionManager
            .SubscribeToEntities<AsdexSafetyLogicConfigurationDto>(Topic.AsdexSafetyLogicConfiguration(mDisplayContext.Facility.Id), ReceiveConfiguration);
    }

    public void HandleEvent(Disconnected _)
    {
        mRunways.Clear();
        mInhibitedArrivalAlertPositionIds.Clear();
        mRunwayConfiguration = new AsdexRunwayConfiguration();
    }

    private void ReceiveConfiguration(AsdexSafetyLogicConfigurationDto dto)
    {
        // Runways are upserted by Id, so a runway missing from a later configuration stays stored
        // until disconnect or dispose.
        foreach (var runwayDto in dto.Runways)
        {
            var index = mRunways.FindIndex(r => r.Id == runwayDto.Id);
            if (index != -1)
            {
                mRunways[index] = runwayDto;
                continue;
            }
            mRunways.Add(runwayDto);
        }
        // If the received configuration id is not in the display's configuration list, the
        // previous runway configuration is kept.
        var runwayConfig = mDisplayContext.Configuration.RunwayConfigurations.Find(c => c.Id == dto.RunwayConfigurationId);
        if (runwayConfig is not null)
        {
            mRunwayConfiguration = runwayConfig;
        }
        // Unlike runways, inhibited position ids are replaced as a whole with the received list.
        mInhibitedArrivalAlertPositionIds.Clear();
        mInhibitedArrivalAlertPositionIds.AddRange(dto.InhibitedArrivalAlertPositionIds);
    }

    /// <inheritdoc />
    public IEnumerable<AsdexRunwayDto> GetAllRunways() => mRunways;

    /// <inheritdoc />
    public AsdexRunwayDto? GetRunwayById(string id) => mRunways.Find(r => r.Id == id);

    /// <inheritdoc />
    public AsdexRunwayConfiguration GetRunwayConfiguration() => mRunwayConfiguration;

    /// <inheritdoc />
    public IEnumerable<string> GetAllInhibitedArrivalAlertPositionIds() => mInhibitedArrivalAlertPositionIds;

    /// <inheritdoc />
    public AsdexSafetyLogicConfigurationDto GetOpenCloseRunwayDto(string runwayId, bool isClosed)
    {
        // Works on a copy so mRunways is unchanged; the replacement runway keeps the existing Area
        // and takes the new closed flag.
        var list = mRunways.ToList();
        var index = list.FindIndex(r => r.Id == runwayId);
        if (index == -1)
        {
            // An unknown runway id throws instead of producing a DTO.
            throw new ApplicationException("Unable to open/close nonexistent runway");
        }

        list[index] = new AsdexRunwayDto(runwayId, list[index].Area, isClosed);
        
        // The DTO carries the current configuration id and inhibited ids unchanged, so it changes
        // only the one runway.
        return new AsdexSafetyLogicConfigurationDto(list, mRunwayConfiguration.Id, mInhibitedArrivalAlertPositionIds);
    }

    /// <inheritdoc />
    public AsdexSafetyLogicConfigurationDto GetSetRunwayConfigurationDto(string configurationId) => 
        new (mRunways, configurationId, mInhibitedArrivalAlertPositionIds);

    /// <inheritdoc />
    public AsdexSafetyLogicConfigurationDto GetEnableInhibitArrivalAlertsDto(string positionId, bool isInhibited)
    {
        // Copies the inhibited ids so the stored list is unaffected; removing an id that is not
        // present leaves the copy unchanged.
        var list = mInhibitedArrivalAlertPositionIds.ToList();
        if (isInhibited)
        {
            // Added without a presence check, so an id already inhibited appears twice in the DTO.
            list.Add(positionId);
        }
        else
        {
            list.Remove(positionId);
        }

        // Runways and the configuration id are passed through as currently stored, so only the
        // inhibited list differs.
        return new AsdexSafetyLogicConfigurationDto(mRunways, mRunwayConfiguration.Id, list);
    }

    protected virtual void Dispose(bool disposing)
    {
        // A second call returns early; when disposing, only the runway list is cleared, while the
        // inhibited ids and runway configuration stay as they were.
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
            mRunways.Clear();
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
