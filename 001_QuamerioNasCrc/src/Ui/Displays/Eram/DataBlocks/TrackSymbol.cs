namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

/// <summary>
/// A track symbol for the CDB.
/// </summary>
public enum TrackSymbol
{
    /// <summary>
    /// A line through a box.
    /// </summary>
    /// <remarks>
    /// Shown if the track is transferred with no pending handoff and the track is not coasted.
    /// </remarks>
    FlatTrack,

    /// <summary>
    /// A line through a box.
    /// </summary>
    /// <remarks>
    /// Shown after a flight plan track has been manually correlated.
    /// </remarks>
    FreeTrack,

    /// <summary>
    /// Two line segments on top of each other in a box.
    /// </summary>
    /// <remarks>
    /// Shown if the track is flashing. Take precedence above all other data sharing equipment symbols.
    /// </remarks>
    CoastTrack,

    /// <summary>
    /// A full box.
    /// </summary>
    /// <remarks>
    /// Shown if the track is frozen.
    /// </remarks>
    FrozenTrack,
}
