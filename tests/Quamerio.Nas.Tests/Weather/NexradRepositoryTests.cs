/*
 * Checks how NexradRepository turns a received NEXRAD grid into STARS and ERAM precipitation
 * regions. A stub ISessionManager supplies a session whose profile has ARTCC ZQM, and the test
 * publishes grids straight through EntitySubscriptionManager instead of over the network. The
 * repository publishes NexradDataUpdated, which the test counts. STARS regions are kept per
 * facility, while ERAM regions are expected to come only from the ARTCC's own grid.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace Quamerio.Nas.Tests.Weather;

[Collection("App")]
public class NexradRepositoryTests
{
    /// <summary>
    /// The expected coordinates show the grid layout: longitude grows by one CELL per column east
    /// of the origin, and latitude falls by one CELL per row south of it.
    /// </summary>
    private const double CELL = NexradRepository.CELL_SIZE;

    /// <summary>
    /// Only CurrentSession and IsSessionStarted return values; the session's profile carries ARTCC
    /// ZQM, and every other member throws NotSupportedException.
    /// </summary>
    private sealed class ZqmSession : ISessionManager
    {
        public ClientSession? CurrentSession { get; } = new(new Profile { ArtccId = "ZQM" }, null!, null!, null!, null!, null!, null!);
        public bool IsSessionStarted => true;
        public void Run() => throw new NotSupportedException();
        public Task Run(string profileId) => throw new NotSupportedException();
        public Task RunViaIpc(string profileId) => throw new NotSupportedException();
        public Task StartSession(Profile profile) => throw new NotSupportedException();
        public Task EndSession(bool switchProfile) => throw new NotSupportedException();
        public Task RequestEndSession() => throw new NotSupportedException();
        public SectorSpec GetEramSector() => throw new NotSupportedException();
    }

    /// <summary>
    /// Counts NexradDataUpdated events; one received grid is expected to raise exactly one.
    /// </summary>
    private int mUpdates;

    public void HandleEvent(NexradDataUpdated _) => mUpdates++;

    [Fact]
    public void ReceivedGrid_GivesStarsLevelsAsRowRuns_AndEramLevelsInPairs()
    {
        var sessions = new ZqmSession();
        var subscriptions = new EntitySubscriptionManager(null!, sessions);
        var nexrad = new NexradRepository(sessions, subscriptions);
        EventBus.Register(this);
        try
        {
            Assert.False(nexrad.StarsPrecipitationAvailableForLevel(PrecipitationLevel.StarsLevel1, "ZQM"));
            // Two rows of four cells from 41N 101W: a run of two level-1 cells, then one cell each of 6, 3, 4 and 2.
            byte[] grid = [0, 1, 1, 6, 3, 4, 0, 2];
            // Row 0 holds 0, 1, 1, 6 and row 1 holds 3, 4, 0, 2, with four columns and two rows.
            subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(new Topic(TopicCategory.NexradData, "ZQM"),
                new NexradDataDto(grid, new GeoPoint(41, -101), 4, 2)));

            Assert.Equal(1, mUpdates);
            var light = Assert.Single(nexrad.GetStarsPrecipitationRegionsByLevel(PrecipitationLevel.StarsLevel1, "ZQM"));
            // The two level-1 cells in row 0, at columns 1 and 2, become one rectangle from -101 +
            // CELL to -101 + 3 * CELL, between latitude 41 and 41 - CELL.
            Assert.Equal([new(41, -101 + CELL), new(41, -101 + 3 * CELL), new(41 - CELL, -101 + 3 * CELL), new(41 - CELL, -101 + CELL)],
                Assert.Single(light.Region));
            Assert.Single(nexrad.GetStarsPrecipitationRegionsByLevel(PrecipitationLevel.StarsLevel6, "ZQM"));
            Assert.False(nexrad.StarsPrecipitationAvailableForLevel(PrecipitationLevel.StarsLevel5, "ZQM"));
            // Level 5 is missing from the grid and level 4 is present, so availability follows the
            // levels actually received.
            Assert.True(nexrad.StarsPrecipitationAvailableForLevel(PrecipitationLevel.StarsLevel4, "ZQM"));

            var eram = nexrad.EramPrecipitationRegions.GroupBy(r => r.Level).ToDictionary(g => g.Key, g => g.Count());
            // Five regions are expected. The counts match STARS levels paired as 1–2, 3–4 and 5–6:
            // Moderate for the level-1 run and the level-2 cell, Heavy for the 3 and the 4,
            // Extreme for the 6.
            Assert.Equal(new Dictionary<PrecipitationLevel, int>
            {
                [PrecipitationLevel.Moderate] = 2, [PrecipitationLevel.Heavy] = 2, [PrecipitationLevel.Extreme] = 1
            }, eram);

            // Another facility's grid is kept for STARS but does not replace the ARTCC's ERAM weather.
            Assert.False(nexrad.StarsPrecipitationAvailableForLevel(PrecipitationLevel.StarsLevel2, "Q90"));
            subscriptions.PublishEntityReceivedEvent(new EntityReceivedEvent(new Topic(TopicCategory.NexradData, "Q90"),
                new NexradDataDto([2], new GeoPoint(40, -100), 1, 1)));
            Assert.True(nexrad.StarsPrecipitationAvailableForLevel(PrecipitationLevel.StarsLevel2, "Q90"));
            // The Q90 grid gives that facility a level-2 region, but the ERAM regions stay the
            // five from ZQM.
            Assert.Equal(5, nexrad.EramPrecipitationRegions.Count);
        }
        finally
        {
            EventBus.Unregister(this);
            // The repository is also taken off the EventBus, so it does not keep receiving events
            // published by later tests.
            EventBus.Unregister(nexrad);
            subscriptions.Dispose();
        }
    }
}
