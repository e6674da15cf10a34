using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

/// <summary>
/// Per-window display state, keyed by the primary display window ID. A missing key reads as null,
/// meaning no override.
/// </summary>
public abstract class HasDataBlock
{
    /// <summary>
    /// Dictionary of Window ID (Primary display ID) to show data blocks override value.
    /// Given a particular window, if the value is false, DataBlocksOff is true, or the dictionary
    /// value if DataBlocksOff is false.
    /// </summary>
    private readonly Dictionary<string, bool?> mShowDataBlock = [];
    /// <summary>
    /// This plain leader override is used only while OverrideDbTraits is false for the window.
    /// </summary>
    private readonly Dictionary<string, LeaderDirection?> mLeaderDirection = [];

    private readonly Dictionary<string, DataBlockTraits?> mDbTraits = [];

    /// <summary>
    /// This is read only while the window's traits have DataBlocksOff set. SetDbTraits resets it to
    /// false.
    /// </summary>
    private readonly Dictionary<string, bool> mOverrideDbOffArea = [];

    /// <summary>
    /// This is read only while the window's traits have DataBlocksOff false. SetDbTraits resets it
    /// to null.
    /// </summary>
    private readonly Dictionary<string, LeaderDirection?> mOverrideTraitAreaLeaderDirection = [];

    public GeoPoint Location { get; protected set; } = GeoPoint.Zero;

    /// <summary>
    /// Gets whether or not data blocks should be shown for the specified window ID.
    /// </summary>
    /// <param name="windowId">The ID of the window to check. This is the primary display window ID.</param>
    /// <returns>The state of show data block for the specified window.</returns>
    public bool? GetShowDataBlock(string windowId)
    {
        // Luckily for us, CRC only has override data blocks off, so this is easy

        return mDbTraits.GetValueOrDefault(windowId) is not null && mDbTraits[windowId]!.DataBlocksOff
            ? mOverrideDbOffArea.GetValueOrDefault(windowId)
            : mShowDataBlock.GetValueOrDefault(windowId);
    }

    /// <summary>
    /// Sets whether or not data blocks should be shown for the specified window ID.
    /// </summary>
    /// <param name="windowId">The ID of the window to toggle data blocks. This is the primary display window ID.</param>
    /// <param name="showDataBlocks">The state to set. If null, remove the override.</param>
    public void SetShowDataBlock(string windowId, bool? showDataBlocks = null)
    {
        // Null always clears the plain override, even inside a DataBlocksOff area. A non-null
        // value inside such an area goes only to the area override, so the plain value shows again
        // once the traits change.
        if (showDataBlocks is null
            || mDbTraits.GetValueOrDefault(windowId)?.DataBlocksOff is not true)
        {
            mShowDataBlock[windowId] = showDataBlocks;
        }
        else
        {
            mOverrideDbOffArea[windowId] = showDataBlocks.Value;
        }
    }

    public LeaderDirection? GetLeaderDirection(string windowId)
    {
        // Inside traits with DataBlocksOff false, the area override wins over the traits' own
        // direction. Otherwise the plain override is returned, or null if none is set.
        return !OverrideDbTraits(windowId)
            ? mLeaderDirection.GetValueOrDefault(windowId)
            : mOverrideTraitAreaLeaderDirection.GetValueOrDefault(windowId) ?? mDbTraits[windowId]!.LeaderDirection;
    }

    public void SetLeaderDirection(string windowId, LeaderDirection? leaderDirection = null)
    {
        // Null clears only the plain override. An area override stays until the next SetDbTraits
        // call.
        if (leaderDirection is null || !OverrideDbTraits(windowId))
        {
            mLeaderDirection[windowId] = leaderDirection;
        }
        else
        {
            mOverrideTraitAreaLeaderDirection[windowId] = leaderDirection;
        }
    }

    public DataBlockTraits? GetDbTraits(string windowId)
    {
        return mDbTraits.GetValueOrDefault(windowId);
    }

    public void SetDbTraits(string windowId, DataBlockTraits? dbTraits)
    {
        // Trait area is more important. On enter, turn data block on or off and remove leader override if trait area is on
        mDbTraits[windowId] = dbTraits;

        // Each traits change resets both area overrides. Inside a DataBlocksOff area, blocks read
        // as hidden until shown again, and any earlier leader choice inside an area is dropped.
        // The plain overrides are kept.
        mOverrideDbOffArea[windowId] = false;
        mOverrideTraitAreaLeaderDirection[windowId] = null;
    }

    // In the future, there may be more areas, like map traits, so we abstract it
    public bool OverrideDbTraits(string windowId)
    {
        // This is false both for null traits and for traits with DataBlocksOff true.
        bool overrideTraits = mDbTraits.GetValueOrDefault(windowId) is { DataBlocksOff: false };

        return overrideTraits;
    }
}
