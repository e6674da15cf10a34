/*
 * Orders GeoPoints by great-circle distance from the reference point given at construction, so an
 * ascending sort puts the nearest point first.
 */
using System.Collections.Generic;

namespace Quamerio.Nas.Common
{
    public class GreatCircleDistanceComparer : IComparer<GeoPoint>
    {
        private readonly GeoPoint mRefPoint;

        public GreatCircleDistanceComparer(GeoPoint refPoint)
        {
            mRefPoint = refPoint;
        }

        public int Compare(GeoPoint? x, GeoPoint? y)
        {
            // A null on either side compares as equal.
            if (x == null || y == null)
                return 0;

            var d1 = x.GreatCircleDistanceTo(mRefPoint);
            var d2 = y.GreatCircleDistanceTo(mRefPoint);

            return d1.CompareTo(d2);
        }
    }
}
