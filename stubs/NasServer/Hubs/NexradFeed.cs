// Stands in for the network's weather radar source: publishes the NEXRAD grid in data/nexrad/grid.txt
// (a line of facility ids, the top-left corner, then rows of STARS levels 0-6) on the NexradData topic of
// each of those facilities, so a client subscribing there receives it.
using System.Globalization;
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public static class NexradFeed
{
    public static void Start(IServiceProvider services)
    {
        var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", "nexrad", "grid.txt"))
            .Where(l => !l.StartsWith('#') && !string.IsNullOrWhiteSpace(l))
            .ToList();
        var corner = lines[1].Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        var rows = lines.Skip(2).ToList();
        var data = rows.SelectMany(r => r.Select(c => (byte)(c - '0'))).ToArray();
        var grid = new NexradDataDto(data, new GeoPoint(corner[0], corner[1]), rows[0].Length, rows.Count);
        var state = services.GetRequiredService<NetworkState>();
        foreach (var facilityId in lines[0].Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            state.Store(new Topic(TopicCategory.NexradData, facilityId), "nexrad", grid);
        }
    }
}
