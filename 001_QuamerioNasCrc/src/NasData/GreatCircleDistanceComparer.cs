using System.Collections.Generic;

using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.NasData;

/// <summary>
/// Compares two GeoPoints by their great circle distance to a reference point.
/// </summary>
/// <param name="referencePoint">The reference point.</param>
public class GreatCircleDistanceComparer(GeoPoint referencePoint) : IComparer<GeoPoint>
{
    /// <summary>
    /// The comparer holds this point for its whole life, so callers sorting around a different
    /// point need a new comparer.
    /// </summary>
    private readonly GeoPoint mReferencePoint = referencePoint;

    public int Compare(GeoPoint x, GeoPoint y)
    {
        var distanceX = x.GreatCircleDistanceTo(mReferencePoint);
        var distanceY = y.GreatCircleDistanceTo(mReferencePoint);
        return distanceX.CompareTo(distanceY);
    }
}
