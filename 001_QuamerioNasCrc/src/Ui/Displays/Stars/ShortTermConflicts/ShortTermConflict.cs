using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;

/// <summary>
/// A conflict alert between two STARS tracks. TrackA and TrackB cache the tracks once looked up.
/// </summary>
public class ShortTermConflict(string id, string trackIdA, string trackIdB)
{
    public string Id { get; } = id;
    public string TrackIdA { get; } = trackIdA;
    public string TrackIdB { get; } = trackIdB;
    public bool IsAcknowledged { get; set; }
    public Track? TrackA { get; set; }
    public Track? TrackB { get; set; }
}
