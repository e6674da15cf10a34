/*
 * Subscribes to NEXRAD data per facility over the hub's entity subscriptions and keeps the regions
 * built from each facility's latest grid. The session's ARTCC is subscribed when a client session
 * starts, and any other facility is subscribed the first time its regions are requested. Each
 * update replaces that facility's STARS regions, recomputes the ERAM regions when the facility is
 * the session's ARTCC, and publishes NexradDataUpdated.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Crc.Weather;

/// <summary>
/// Turns the NEXRAD grids the hub publishes per facility into precipitation regions. Each byte of
/// a grid is one cell of CELL_SIZE degrees holding a STARS level 0 to 6, rows from the top left
/// corner; ERAM draws levels 1-2, 3-4 and 5-6 as moderate, heavy and extreme.
/// </summary>
public class NexradRepository : INexradRepository
{
    public const double CELL_SIZE = 1.0 / 60;

    /// <summary>
    /// Holds the regions of each facility's latest grid; every update replaces the whole list for
    /// that facility.
    /// </summary>
    private readonly Dictionary<string, List<PrecipitationRegion>> mStarsRegions = new();
    /// <summary>
    /// A null value marks a subscription requested but not yet returned, so the key is already
    /// taken while the request is pending.
    /// </summary>
    private readonly Dictionary<string, EntitySubscription?> mSubscriptions = new();
    private readonly ISessionManager mSessionManager;
    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;

    public NexradRepository(ISessionManager sessionManager, IEntitySubscriptionManager entitySubscriptionManager)
    {
        mSessionManager = sessionManager;
        mEntitySubscriptionManager = entitySubscriptionManager;
        EventBus.Register(this);
    }

    public List<PrecipitationRegion> EramPrecipitationRegions { get; private set; } = [];

    public void HandleEvent(ClientSessionStarted _)
    {
        // Subscribing to the session's ARTCC here is what feeds EramPrecipitationRegions, since
        // only that facility's data updates them.
        Subscribe(mSessionManager.CurrentSession.Profile.ArtccId);
    }

    public List<PrecipitationRegion> GetStarsPrecipitationRegionsByLevel(PrecipitationLevel level, string facilityId)
    {
        // The first request for a facility starts its subscription and returns an empty list until
        // data arrives.
        Subscribe(facilityId);
        return mStarsRegions.GetValueOrDefault(facilityId, []).Where(r => r.Level == level).ToList();
    }

    public bool StarsPrecipitationAvailableForLevel(PrecipitationLevel level, string facilityId)
    {
        // This subscribes too, so asking whether data exists starts the data flow for that
        // facility.
        return GetStarsPrecipitationRegionsByLevel(level, facilityId).Count > 0;
    }

    private async void Subscribe(string facilityId)
    {
        // TryAdd reserves the key before the await, so a second call made while the first is still
        // pending returns here and does not subscribe twice.
        if (!mSubscriptions.TryAdd(facilityId, null))
        {
            return;
        }

        mSubscriptions[facilityId] = await mEntitySubscriptionManager.SubscribeToEntities<NexradDataDto>(
            new Topic(TopicCategory.NexradData, facilityId), data => ReceiveNexradData(facilityId, data));
    }

    private void ReceiveNexradData(string facilityId, NexradDataDto data)
    {
        var regions = BuildRegions(data);
        mStarsRegions[facilityId] = regions;
        // ERAM regions come only from the session's ARTCC grid; other facilities' updates leave
        // them unchanged.
        if (mSessionManager.IsSessionStarted && facilityId == mSessionManager.CurrentSession.Profile.ArtccId)
        {
            // The level 1 filter drops anything below StarsLevel1, and each remaining region is
            // copied with its level mapped to the three ERAM levels.
            EramPrecipitationRegions = regions
                .Where(r => r.Level >= PrecipitationLevel.StarsLevel1)
                .Select(r => r with { Level = EramLevel(r.Level) })
                .ToList();
        }

        // Published for every facility's update, so listeners cannot tell from the event which
        // facility changed.
        EventBus.Publish(this, NexradDataUpdated.Instance);
    }

    /// <summary>
    /// Every level not listed, including level 5 and 6, maps to Extreme.
    /// </summary>
    private static PrecipitationLevel EramLevel(PrecipitationLevel starsLevel) => starsLevel switch
    {
        PrecipitationLevel.StarsLevel1 or PrecipitationLevel.StarsLevel2 => PrecipitationLevel.Moderate,
        PrecipitationLevel.StarsLevel3 or PrecipitationLevel.StarsLevel4 => PrecipitationLevel.Heavy,
        _ => PrecipitationLevel.Extreme
    };

    /// <summary>
    /// Runs of equal cells along a row become one rectangle.
    /// </summary>
    private static List<PrecipitationRegion> BuildRegions(NexradDataDto data)
    {
        var regions = new List<PrecipitationRegion>();
        for (var row = 0; row < data.Height; row++)
        {
            var column = 0;
            while (column < data.Width)
            {
                // Cells are stored row by row, so the cell at row r and column c is at index r
                // times Width plus c.
                var value = data.Data[row * data.Width + column];
                var start = column;
                // Advances column past every cell equal to the run's first cell, so the next pass
                // of the outer loop starts at the next value.
                while (column < data.Width && data.Data[row * data.Width + column] == value)
                {
                    column++;
                }

                // Runs of 0 and any value above 6 produce no region.
                if (value is >= 1 and <= 6)
                {
                    // Latitude falls one CELL_SIZE per row below the top left corner, and
                    // longitude rises one CELL_SIZE per column.
                    var top = data.TopLeft.Lat - row * CELL_SIZE;
                    var left = data.TopLeft.Lon + start * CELL_SIZE;
                    var right = data.TopLeft.Lon + column * CELL_SIZE;
                    // For example, if row 0 holds 0,2,2,5, the run of 2 spans columns 1 to 3 and
                    // becomes a rectangle from TopLeft.Lon + 1/60 to + 3/60, reaching 1/60 below
                    // TopLeft.Lat.
                    List<GeoPoint> ring = [new(top, left), new(top, right), new(top - CELL_SIZE, right), new(top - CELL_SIZE, left)];
                    // The level is StarsLevel1 offset by value minus one, and each region has a
                    // single ring running top left, top right, bottom right, bottom left.
                    regions.Add(new PrecipitationRegion(PrecipitationLevel.StarsLevel1 + value - 1, [ring]));
                }
            }
        }

        return regions;
    }
}
