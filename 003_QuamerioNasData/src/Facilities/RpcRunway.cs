/*
 * Per-runway RPC settings: target and image reference points with their reference lines, a region
 * sized by near and far half-widths, descent point, path tolerances, default leader direction and
 * scratchpad patterns.
 */
using Quamerio.Nas.Common;
using System.Collections.Generic;

namespace Quamerio.Nas.Data.Facilities;

public class RpcRunway
{
    public string? RunwayId { get; set; }

    public GeoPoint TargetReferencePoint { get; set; }

    public int TargetReferencePointAltitude { get; set; }

    public GeoPoint ImageReferencePoint { get; set; }

    public int HeadingTolerance { get; set; } = 90;

    /// <summary>
    /// Default half-width is 3 on the near side and 6 on the far side, giving full widths of 6 and
    /// 12.
    /// </summary>
    public double NearSideHalfWidth { get; set; } = 3d;

    public double FarSideHalfWidth { get; set; } = 6d;

    public double NearSideDistance { get; set; } = 5d;

    public double RegionLength { get; set; } = 30d;

    public double TargetReferenceLineHeading { get; set; } = 360d;

    public double TargetReferenceLineLength { get; set; } = 30d;

    public double ImageReferenceLineHeading { get; set; } = 90d;

    public double ImageReferenceLineLength { get; set; } = 30d;

    public double TieModeOffset { get; set; } = 2d;

    public double DescentPointDistance { get; set; } = 10d;

    public int DescentPointAltitude { get; set; } = 30;

    public int AbovePathTolerance { get; set; } = 8;

    public int BelowPathTolerance { get; set; } = 5;

    public LeaderDirection DefaultLeaderDirection { get; set; } = LeaderDirection.E;

    public List<string> ScratchpadPatterns { get; set; } = [];

    public List<string> SecondaryScratchpadPatterns { get; set; } = [];
}
