// Stands in for GeoJSON.Text's geometry types: positions, points, line strings and polygons read from
// GeoJSON coordinates ([longitude, latitude, altitude?]).
using System.Collections.ObjectModel;

namespace GeoJSON.Text.Geometry;

public interface IGeometryObject
{
    GeoJSONObjectType Type { get; }
}

public interface IPosition
{
    double Latitude { get; }

    double Longitude { get; }

    double? Altitude { get; }
}

public class Position(double latitude, double longitude, double? altitude = null) : IPosition
{
    public double Latitude { get; } = latitude;

    public double Longitude { get; } = longitude;

    public double? Altitude { get; } = altitude;
}

public class Point(IPosition coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.Point;

    public IPosition Coordinates { get; } = coordinates;
}

public class MultiPoint(IEnumerable<Point> coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.MultiPoint;

    public ReadOnlyCollection<Point> Coordinates { get; } = coordinates.ToList().AsReadOnly();
}

/// <summary>
/// This stub accepts any number of positions, even none, unlike GeoJSON.Text's LineString, which
/// throws for fewer than two.
/// </summary>
public class LineString(IEnumerable<IPosition> coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.LineString;

    public ReadOnlyCollection<IPosition> Coordinates { get; } = coordinates.ToList().AsReadOnly();
}

public class MultiLineString(IEnumerable<LineString> coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.MultiLineString;

    public ReadOnlyCollection<LineString> Coordinates { get; } = coordinates.ToList().AsReadOnly();
}

/// <summary>
/// The first ring is the outer boundary, any further rings are holes.
/// </summary>
public class Polygon(IEnumerable<LineString> coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.Polygon;

    /// <summary>
    /// This stub does not check the rings, unlike GeoJSON.Text's Polygon, which throws unless each
    /// ring is closed and has at least four positions.
    /// </summary>
    public ReadOnlyCollection<LineString> Coordinates { get; } = coordinates.ToList().AsReadOnly();
}

public class MultiPolygon(IEnumerable<Polygon> coordinates) : IGeometryObject
{
    public GeoJSONObjectType Type => GeoJSONObjectType.MultiPolygon;

    public ReadOnlyCollection<Polygon> Coordinates { get; } = coordinates.ToList().AsReadOnly();
}
