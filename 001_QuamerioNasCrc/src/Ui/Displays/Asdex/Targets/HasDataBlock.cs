using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// Per-window data block state of a track or temp text: a show/hide override, a leader direction
/// override and the traits of the data block area it lies in.
/// </summary>
public abstract class HasDataBlock
{
    private readonly Dictionary<string, bool?> mShowDataBlock = [];
    private readonly Dictionary<string, LeaderDirection?> mLeaderDirection = [];
    private readonly Dictionary<string, DataBlockTraits?> mDbTraits = [];

    public GeoPoint Location { get; protected set; } = GeoPoint.Zero;

    public bool? GetShowDataBlock(string windowId) => mShowDataBlock.GetValueOrDefault(windowId);

    /// <summary>
    /// Null clears the override so the window toggle and area traits decide again.
    /// </summary>
    public void SetShowDataBlock(string windowId, bool? showDataBlock = null) => mShowDataBlock[windowId] = showDataBlock;

    public LeaderDirection? GetLeaderDirection(string windowId) => mLeaderDirection.GetValueOrDefault(windowId);

    public void SetLeaderDirection(string windowId, LeaderDirection? leaderDirection) => mLeaderDirection[windowId] = leaderDirection;

    public DataBlockTraits? GetDbTraits(string windowId) => mDbTraits.GetValueOrDefault(windowId);

    /// <summary>
    /// Entering or leaving an area drops the show/hide override, so the area's traits take effect.
    /// </summary>
    public void SetDbTraits(string windowId, DataBlockTraits? traits)
    {
        mDbTraits[windowId] = traits;
        mShowDataBlock.Remove(windowId);
    }
}
