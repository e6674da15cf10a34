using System;
using MessagePack;

namespace Quamerio.Nas.Common
{
    /// <summary>
    /// Only MessagePack keys are declared here. Keys 0-3 are positional, so reordering them breaks
    /// stored data.
    /// </summary>
    [MessagePackObject]
    public record GeoRect(double MinLat, double MaxLat, double MinLon, double MaxLon)
    {
        public static GeoRect Zero { get; } = new(0, 0, 0, 0);

        /// <summary>
        /// The minimum latitude of the geographic rectangle
        /// </summary>
        /// <remarks>
        /// The latitude is in degrees north of the equator
        /// </remarks>
        [Key(0)]
        public double MinLat { get; init; } = MinLat;

        /// <summary>
        /// The maximum latitude of the geographic rectangle
        /// </summary>
        /// <remarks>
        /// The latitude is in degrees north of the equator
        /// </remarks>
        [Key(1)]
        public double MaxLat { get; init; } = MaxLat;

        /// <summary>
        /// The minimum longitude of the geographic rectangle
        /// </summary>
        /// <remarks>
        /// The longitude is in degrees east of the prime meridian
        /// </remarks>
        [Key(2)]
        public double MinLon { get; init; } = MinLon;

        /// <summary>
        /// The maximum longitude of the geographic rectangle
        /// </summary>
        /// <remarks>
        /// The longitude is in degrees east of the prime meridian
        /// </remarks>
        [Key(3)]
        public double MaxLon { get; init; } = MaxLon;

        /// <summary>
        /// Determines whether a GeoRect contains a geographic point covered by latitude and longitude coordinates.
        /// </summary>
        /// <param name="lat">The latitude of the geographic point.</param>
        /// <param name="lon">The longitude of the geographic point.</param>
        /// <returns>True if the GeoRect contains the geographic point; false otherwise.</returns>
        public bool Contains(double lat, double lon)
        {
            // All bounds are inclusive, so points on an edge count as inside. Longitudes do not
            // wrap: with MinLon greater than MaxLon the rectangle contains nothing.
            return lat >= MinLat && lat <= MaxLat && lon >= MinLon && lon <= MaxLon;
        }

        public bool Contains(GeoPoint point)
        {
            return Contains(point.Lat, point.Lon);
        }

        /// <summary>
        /// Every bound comes from min/max of both inputs, so a union with Zero stretches the result
        /// to include the origin.
        /// </summary>
        public static GeoRect Union(GeoRect r1, GeoRect r2)
        {
            return new GeoRect(Math.Min(r1.MinLat, r2.MinLat), Math.Max(r1.MaxLat, r2.MaxLat), Math.Min(r1.MinLon, r2.MinLon), Math.Max(r1.MaxLon, r2.MaxLon));
        }
    }
}
