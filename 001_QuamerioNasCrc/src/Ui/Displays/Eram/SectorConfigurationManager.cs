/*
 * Tracks the ERAM sector configuration, meaning the velocity vector length and CRR color, for the
 * session's primary position. When a connection starts or the primary position changes, it
 * subscribes to that sector's configuration topic, and each received configuration goes to the
 * track manager and the CRR view settings. Local changes update CurrentConfiguration first and are
 * then sent to the hub only for a non-observer with an active server session. It registers with
 * the event bus when built, and Dispose unregisters and cancels the subscription.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public class SectorConfigurationManager : ISectorConfigurationManager, IDisposable
{
    private readonly EramDisplayContext mDisplayContext;
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;
    private readonly INetworkClient mNetworkClient;
    private readonly ITrackManager mTrackManager;

    private EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    /// <summary>
    /// Starts as the default configuration and goes back to it on Disconnected.
    /// </summary>
    public EramSectorConfigurationDto CurrentConfiguration { get; private set; } = EramSectorConfigurationDto.CreateDefault();

    private bool mIsDisposed;
    private EntitySubscription? mSubscription;

    public SectorConfigurationManager(EramDisplayContext displayContext, ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager, INetworkClient networkClient, ITrackManager trackManager)
    {
        mDisplayContext = displayContext;
        mTrackManager = trackManager;
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        mNetworkClient = networkClient;

        EventBus.Register(this);
    }

    public async void HandleEvent(ConnectionInitiated _)
    {
        await Subscribe();
    }

    public async void HandleEvent(ActivePositionChanged evt)
    {
        // Only a primary position change resubscribes, since the topic is keyed by the primary
        // position's sector id.
        if (evt.IsPrimary)
        {
            await Subscribe();
        }
    }

    public void HandleEvent(Disconnected _)
    {
        // Only the stored configuration is reset; the track manager's vector length and the CRR
        // selected color keep their last received values.
        CurrentConfiguration = EramSectorConfigurationDto.CreateDefault();
    }

    private async Task Subscribe()
    {
        // A primary position without an ERAM configuration has no sector id, so no subscription is
        // made and mSubscription is left unchanged.
        if (mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration == null)
        {
            return;
        }

        // The current subscription is passed as replaceOrReuse, and the result is kept for the
        // next call and for Dispose.
        mSubscription = await mEntitySubscriptionManager.SubscribeToEntities<EramSectorConfigurationDto>(
            Topic.EramSectorConfiguration(mSessionManager.CurrentSession.Artcc.Facility.Id, mSessionManager.CurrentSession.PrimaryPosition.EramConfiguration.SectorId),
            ReceiveSectorConfiguration,
            replaceOrReuse: mSubscription);
    }

    private void ReceiveSectorConfiguration(EramSectorConfigurationDto dto)
    {
        // A received configuration replaces local state wholesale and is applied to the display at
        // once.
        CurrentConfiguration = dto;

        mTrackManager.SetVelocityVectorLength(dto.VelocityVectorLength);
        DisplaySettings.CrrViewSettings.SelectedColor = dto.CrrColor;
    }

    /// <summary>
    /// Like the CRR color, this is sent only for a non-observer with an active server session and a
    /// live connection.
    /// </summary>
    public async Task SetVelocityVectorLength(int length)
    {
        // The record copy changes only the length, for example 4, and local state changes even
        // when nothing is sent. The track manager is not updated here, only when a configuration
        // is received.
        CurrentConfiguration = CurrentConfiguration with {VelocityVectorLength = length};

        // An observer, an inactive server session or a dropped connection keeps the change local.
        if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive || !mNetworkClient.IsConnected)
        {
            return;
        }

        await mNetworkClient.Hub.SetEramSectorConfiguration(CurrentConfiguration);
    }

    public void SetSelectedCrrColor(CrrColor color)
    {
        CurrentConfiguration = CurrentConfiguration with {CrrColor = color};

        // The same gates as SetVelocityVectorLength apply, with the connection check made
        // separately before the hub call.
        if (mSessionManager.CurrentSession.IsObserver || !mSessionManager.CurrentSession.IsServerSessionActive)
        {
            return;
        }

        if (mNetworkClient.IsConnected)
            mNetworkClient.Hub.SetEramSectorConfiguration(CurrentConfiguration);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering first stops further connection and position events from starting new
            // subscriptions.
            EventBus.Unregister(this);

            if (mSubscription is not null)
                mEntitySubscriptionManager.CancelEntitySubscription(mSubscription);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
