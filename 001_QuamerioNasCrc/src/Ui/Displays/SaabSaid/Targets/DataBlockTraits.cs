/*
 * Pairs a geographic region with the data block settings that apply inside it. HasDataBlock keeps
 * one DataBlockTraits per window and reads DataBlocksOff to pick which show-data-block override
 * applies.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;

public class DataBlockTraitArea
{
    public GeoRegion Area { get; } = new();

    public DataBlockTraits Traits { get; } = new();
}

public class DataBlockTraits
{
    /// <summary>
    /// When true, HasDataBlock sends show/hide requests for that window to a separate area
    /// override, which SetDbTraits resets to false.
    /// </summary>
    public bool DataBlocksOff { get; set; } = false;

    public bool FullDataBlocks { get; set; } = true;

    public bool ShowAltitude { get; set; } = false;

    public bool ShowSensors { get; set; } = false;

    public bool ShowAircraftType { get; set; } = true;

    public bool ShowVelocity { get; set; } = false;

    public bool ShowFix { get; set; } = true;

    public bool ShowAircraftCategory { get; set; } = false;

    public bool ShowScratchpads { get; set; } = true;

    // 1/1, 1/2 or 2/2 character size
    // 0, 1, and 2
    public int DataBlocksCharSize { get; set; } = 2;

    // 70-100%
    public int DataBlocksBrightness { get; set; } = 95;

    public bool ShowVector { get; set; } = true;

    // 0.5, 1 or 2 minutes
    public int LeaderLength { get; set; } = 2;

    /// <summary>
    /// GetLeaderDirection falls back to this when DataBlocksOff is false and no area leader
    /// override is set.
    /// </summary>
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.S;
}
