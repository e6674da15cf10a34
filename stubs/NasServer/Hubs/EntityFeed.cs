// Stands in for the network's traffic source: replays an entity file (--entityFile=) in a loop, publishing
// each entity to its topic's subscribers as if a client had published it. One JSON object a line:
// {"at": 0.0, "topic": {"category": "StarsTracks", "facilityId": "Q90"}, "type": "StarsTrackDto", "id": "T1", "entity": {...}}
// "at" is seconds from the start of a pass; a pass lasts the last "at" plus one second; a null entity deletes.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.SignalR;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;

namespace NasServer.Hubs;

public record EntityFeedLine(double At, Topic Topic, string Type, string Id, JsonElement? Entity);

public static class EntityFeed
{
    private static readonly JsonSerializerOptions sOptions = new(JsonSerializerOptions.Web)
    {
        Converters = { new JsonStringEnumConverter() }
    };

    public static void Start(IServiceProvider services, string path, CancellationToken cancellationToken)
    {
        if (!File.Exists(path))
        {
            path = Path.Combine(AppContext.BaseDirectory, "data", path);
        }

        var lines = File.ReadAllLines(path)
            .Where(l => !string.IsNullOrWhiteSpace(l))
            .Select(l => JsonSerializer.Deserialize<EntityFeedLine>(l, sOptions)!)
            .OrderBy(l => l.At)
            .Select(l => (l, l.Entity is { ValueKind: not JsonValueKind.Null } json
                ? (IEntity)json.Deserialize(EntityType(l.Type), sOptions)!
                : null))
            .ToList();
        var state = services.GetRequiredService<NetworkState>();
        var hub = services.GetRequiredService<IHubContext<ClientHub>>();
        _ = Task.Run(() => Replay(lines, state, hub, cancellationToken), cancellationToken);
    }

    private static async Task Replay(List<(EntityFeedLine Line, IEntity? Entity)> lines, NetworkState state, IHubContext<ClientHub> hub,
        CancellationToken cancellationToken)
    {
        var passLength = TimeSpan.FromSeconds(lines.Count == 0 ? 1 : lines[^1].Line.At + 1);
        while (!cancellationToken.IsCancellationRequested)
        {
            var passStart = DateTime.UtcNow;
            foreach (var (line, fed) in lines)
            {
                var wait = passStart + TimeSpan.FromSeconds(line.At) - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    await Task.Delay(wait, cancellationToken);
                }

                // Amended when sent, so a change made by a client during the wait is not undone.
                var entity = fed == null ? null : state.Amend(line.Topic, line.Id, StarsTrackEdits.Apply(fed)!);
                await state.Publish(hub.Clients, line.Topic, line.Id, entity, cancellationToken);
            }

            var rest = passStart + passLength - DateTime.UtcNow;
            if (rest > TimeSpan.Zero)
            {
                await Task.Delay(rest, cancellationToken);
            }
        }
    }

    private static Type EntityType(string name) =>
        typeof(IEntity).Assembly.GetType($"{typeof(IEntity).Namespace}.{name}")
        ?? throw new InvalidOperationException($"Unknown entity type {name}.");
}
