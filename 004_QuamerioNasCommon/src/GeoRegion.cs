using System;
using System.Collections.Generic;
using MessagePack;
using ProtoBuf;

namespace Quamerio.Nas.Common
{

    [MessagePackObject]
    public class GeoRegion
    {
        /// <summary>
        /// The list of points that make up the region.
        /// </summary>
        [Key(0)]
        public List<GeoPoint> Points { get; set; } = new List<GeoPoint>();

        /// <summary>
        /// The bounds are computed once, on the first Contains call. Points must be final before
        /// that call, because later edits do not refresh the bounds.
        /// </summary>
        GeoRect? mBounds;

        private GeoRect CalculateBounds()
        {
            // The sentinels lie outside any valid latitude or longitude. With no points the
            // rectangle stays inverted (999..-999), so Contains returns false.
            double minLat = 999;
            double minLon = 999;
            double maxLat = -999;
            double maxLon = -999;

            foreach (var point in Points)
            {
                if (point.Lat > maxLat) maxLat = point.Lat;
                if (point.Lat < minLat) minLat = point.Lat;
                if (point.Lon > maxLon) maxLon = point.Lon;
                if (point.Lon < minLon) minLon = point.Lon;
            }
            return new GeoRect(minLat, maxLat, minLon, maxLon);
        }

        /// <summary>
        /// Determines whether a GeoRegion contains a geographic point covered by latitude and longitude coordinates.
        /// </summary>
        /// <param name="lat">The latitude of the geographic point.</param>
        /// <param name="lon">The longitude of the geographic point.</param>
        /// <returns>True if the GeoRegion contains the geographic point; false otherwise.</returns>
        public bool Contains(double lat, double lon)
        {
            return Contains(new GeoPoint(lat, lon));
        }

        /// <summary>
        /// Determines whether a geographic point is contained within the current geographic region.
        /// </summary>
        /// <param name="point">The geographic point to be tested for inclusion.</param>
        /// <returns>True if the point is contained within the current geographic region; otherwise, false.</returns>
        public bool Contains(GeoPoint point)
        {
            mBounds ??= CalculateBounds();

            if (!mBounds.Contains(point))
                return false;

            var j = Points.Count - 1;
            var inside = false;
            // This is a ray-casting test. j trails i and starts at the last point, so the closing
            // edge from last to first is included and the first point need not be repeated.
            for (int i = 0; i < Points.Count; j = i++)
            {
                // The half-open test counts a shared vertex only once. Horizontal edges never pass
                // it, so the division below never sees a zero latitude span.
                if ((Points[i].Lat <= point.Lat && point.Lat < Points[j].Lat)
                    || (Points[j].Lat <= point.Lat && point.Lat < Points[i].Lat))
                {
                    // This finds the edge's longitude at the point's latitude and counts crossings
                    // east of the point. An odd count means inside.
                    if (point.Lon < ((Points[j].Lon - Points[i].Lon) * (point.Lat - Points[i].Lat) / (Points[j].Lat - Points[i].Lat)) + Points[i].Lon)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
    }
}
