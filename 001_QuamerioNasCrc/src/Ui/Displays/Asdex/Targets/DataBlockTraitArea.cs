/*
 * Pairs a geographic region with the data block traits that tracks inside it take; the track
 * repository assigns each displayed track the first area containing it, per window.
 */
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;

/// <summary>
/// A region drawn on a window whose data block traits apply to everything inside it.
/// </summary>
public class DataBlockTraitArea
{
    public GeoRegion Area { get; init; } = new();
    public DataBlockTraits Traits { get; init; } = new();
}

/// <summary>
/// A new area's defaults show full blocks with type, fix and scratchpads, hide altitude, velocity
/// and category, at size 2, brightness 95 and leader length 2 pointing north.
/// </summary>
public class DataBlockTraits
{
    public bool DataBlocksOff { get; set; }
    public bool FullDataBlocks { get; set; } = true;
    public bool ShowAltitude { get; set; }
    public bool ShowSensors { get; set; }
    public bool ShowAircraftType { get; set; } = true;
    public bool ShowVelocity { get; set; }
    public bool ShowFix { get; set; } = true;
    public bool ShowAircraftCategory { get; set; }
    public bool ShowScratchpads { get; set; } = true;
    public int DataBlocksCharSize { get; set; } = 2;
    public int DataBlocksBrightness { get; set; } = 95;
    public bool ShowVector { get; set; } = true;
    public int LeaderLength { get; set; } = 2;
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.N;
}
