using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;

/// <summary>
/// GhostTrack represents a temporary, ephemeral track that appears when a given track is
/// qualified for setting line-up courses on an approach for a close parallel runway, a technique
/// referred to as <a href="https://www.faa.gov/air_traffic/publications/us_restricted/07_jo_6580.2pq.pdf">collision risk reduction</a>.
/// </summary>
public class GhostTrack([NotNull] Track parentTrack, [NotNull] GeoPoint location,
    [NotNull] string positionSymbol, [NotNull] RpcRunway rpcRunway)
{
    [NotNull] public Track ParentTrack { get; } = parentTrack;
    [NotNull] public GeoPoint Location { get; set; } = location;
    /// <summary>
    /// This stays null until it is set from outside, and it is carried over each time the ghost is
    /// rebuilt.
    /// </summary>
    public Point? ScreenLocation { get; set; }
    [NotNull] public string PositionSymbol { get; set; } = positionSymbol;
    [NotNull] public RpcRunway RpcRunway { get; set; } = rpcRunway;
    /// <summary>
    /// A new ghost starts with a full data block. CheckCrdaStatus keeps the previous value when it
    /// replaces an existing ghost.
    /// </summary>
    public bool IsFdb { get; set; } = true;
    public bool IsSuppressed { get; set; }
}
