using MessagePack;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a conflict between two STARS tracks.
/// </summary>
[MessagePackObject]
public class StarsShortTermConflictDto(string id, string trackIdA, string trackIdB) : IEntity
{
    [Key(0)]
    public string Id { get; init; } = id;

    [Key(1)]
    public string TrackIdA { get; init; } = trackIdA;

    [Key(2)]
    public string TrackIdB { get; init; } = trackIdB;

    /// <summary>
    /// Unlike the ids, this can be set after construction, so a conflict can be acknowledged in
    /// place.
    /// </summary>
    [Key(3)]
    public bool IsAcknowledged { get; set; }

    public bool Involves(string trackId)
    {
        return TrackIdA == trackId || TrackIdB == trackId;
    }

    /// <summary>
    /// The order of the track IDs is not important.
    /// </summary>
    public bool IsBetween(string trackIdA, string trackIdB)
    {
        // Matches the pair in either order, so (A, B) and (B, A) name the same conflict.
        return TrackIdA == trackIdA && TrackIdB == trackIdB || TrackIdA == trackIdB && TrackIdB == trackIdA;
    }
}
