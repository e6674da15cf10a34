using System;
using System.Text.Json.Serialization;
using MessagePack;
using ProtoBuf;

namespace Quamerio.Nas.Common
{
    /// <summary>
    /// SkipConstructor lets protobuf-net create the record without its primary constructor and then
    /// set members. ProtoMember 1/2 and Key 0/1 fix the wire layout, so renumbering them breaks
    /// data that is already serialized.
    /// </summary>
    [ProtoContract(SkipConstructor = true), MessagePackObject]
    public record GeoPoint(double Lat, double Lon)
    {
        /// <summary>
        /// The latitude of the geographic point
        /// </summary>
        /// <remarks>
        /// The latitude is in degrees north of the equator
        /// </remarks>
        [ProtoMember(1), Key(0)]
        public double Lat { get; init; } = Lat;

        /// <summary>
        /// The longitude of the geographic point
        /// </summary>
        /// <remarks>
        /// The longitude is in degrees east of the prime meridian
        /// </remarks>
        [ProtoMember(2), Key(1)]
        public double Lon { get; init; } = Lon;

        /// <summary>
        /// A geographic point at zero latitude and zero longitude.
        /// </summary>
        [IgnoreMember]
        public static GeoPoint Zero => new GeoPoint(0, 0);

        public bool IsNonZero()
        {
            // The point is zero only when both coordinates match zero under Utils.DEquals. A point
            // on the equator or the prime meridian alone is non-zero.
            return !Utils.DEquals(Lat, 0) || !Utils.DEquals(Lon, 0);
        }

        public bool IsZero()
        {
            return !IsNonZero();
        }

        /// <summary>
        /// Converts a latitude and longitude from DMS (degrees, minutes, seconds) format to decimal format.
        /// </summary>
        /// <param name="latDeg">The degrees component of the latitude.</param>
        /// <param name="latMin">The minutes component of the latitude.</param>
        /// <param name="latSec">The seconds component of the latitude.</param>
        /// <param name="isNorth">True if the latitude is in the northern hemisphere, false if it is in the southern hemisphere.</param>
        /// <param name="lonDeg">The degrees component of the longitude.</param>
        /// <param name="lonMin">The minutes component of the longitude.</param>
        /// <param name="lonSec">The seconds component of the longitude.</param>
        /// <param name="isWest">True if the longitude is in the western hemisphere, false if it is in the eastern hemisphere.</param>
        /// <returns>A <see cref="GeoPoint"/> representing the converted latitude and longitude in decimal format.</returns>
        public static GeoPoint FromDms(double latDeg, double latMin, double latSec, bool isNorth, double lonDeg, double lonMin, double lonSec, bool isWest)
        {
            // The components are expected to be non-negative, with the sign taken only from the
            // flag. Example: 40° 30' 36" north gives 40 + 0.5 + 0.01 = 40.51.
            var lat = (isNorth ? 1 : -1) * (latDeg + (latMin / 60) + (latSec / 3600));
            var lon = (isWest ? -1 : 1) * (lonDeg + (lonMin / 60) + (lonSec / 3600));
            return new GeoPoint(lat, lon);
        }

        /// <summary>
        /// Offsets the latitude and longitude of a GeoPoint
        /// </summary>
        /// <param name="latOffset">The latitude offset</param>
        /// <param name="lonOffset">The longitude offset</param>
        /// <returns>A new GeoPoint instance with the provided offsets</returns>
        public GeoPoint Offset(double latOffset, double lonOffset)
        {
            return new GeoPoint(Lat + latOffset, Lon + lonOffset);
        }

        /// <summary>
        /// Adds a vector to a GeoPoint. Does not work on Radians.
        /// </summary>
        /// <param name="distance">The Distance Of the Vector</param>
        /// <param name="bearing">The Bearing Of the Vector</param>
        /// <returns>A New GeoPoint</returns>
        public GeoPoint AddVector(double distance, double bearing) => AddVector(distance, bearing, 1.0, 0.0);

        /// <summary>
        /// Adds a vector to a GeoPoint. Does not work on Radians.
        /// </summary>
        /// <param name="distance">The Distance Of the Vector</param>
        /// <param name="bearing">The Bearing Of the Vector</param>
        /// <param name="scaleFactor">The Scale Factor</param>
        /// <returns>A New GeoPoint</returns>
        public GeoPoint AddVector(double distance, double bearing, double scaleFactor) => AddVector(distance, bearing, scaleFactor, 0.0);

        /// <summary>
        /// Adds a vector to a GeoPoint. Does not work on radians.
        /// </summary>
        /// <param name="distance">The Distance Of the Vector</param>
        /// <param name="bearing">The Bearing Of the Vector</param>
        /// <param name="scaleFactor">The Scale Factor</param>
        /// <param name="magVar">The Magnetic Variance</param>
        /// <returns>A New GeoPoint</returns>
        public GeoPoint AddVector(double distance, double bearing, double scaleFactor, double magVar)
        {
            // magVar is subtracted from the bearing before it is converted to an angle.
            var unitBearing = NavCalc.NormalizeHeading(bearing - magVar);
            // This turns a compass bearing (clockwise from north) into a math angle
            // (counterclockwise from east). Bearing 0 gives 450, wrapped to 90 (north). Bearing 90
            // gives 360, wrapped to 0 (east). One wrap is enough only while the normalized heading
            // lies in [0, 360).
            var mathAngle = 360.0 - unitBearing + 90.0;
            if (mathAngle >= 360.0)
                mathAngle -= 360.0;
            var radAngle = GeoCalc.DegreesToRadians(mathAngle);

            // The distance is in coordinate degrees, because dy is added straight to Lat. Dividing
            // by scaleFactor stretches the east-west step, so a scaleFactor of 0.5 doubles the
            // longitude change.
            var dx = distance * Math.Cos(radAngle) * (1 / scaleFactor);
            var dy = distance * Math.Sin(radAngle);
            return new GeoPoint(Lat + dy, Lon + dx);
        }

        public double DistanceTo(GeoPoint point)
        {
            // This is a planar distance in coordinate units. Use GreatCircleDistanceTo for
            // distance over the sphere.
            return GeoCalc.CartesianDistance(this, point);
        }

        public double DistanceTo(GeoPoint point, double scaleFactor)
        {
            return GeoCalc.CartesianDistance(this, point, scaleFactor);
        }

        public double GreatCircleDistanceTo(GeoPoint point)
        {
            return GeoCalc.GreatCircleDistance(this, point);
        }

        public double BearingTo(GeoPoint point)
        {
            return NavCalc.BearingBetween(this, point);
        }

        public double BearingTo(GeoPoint point, double scaleFactor)
        {
            return NavCalc.BearingBetween(this, point, scaleFactor);
        }

        public double BearingTo(GeoPoint point, double scaleFactor, double magVar)
        {
            return NavCalc.BearingBetween(this, point, scaleFactor, magVar);
        }

        public override string ToString()
        {
            return $"{Lat}, {Lon}";
        }
    }
}
