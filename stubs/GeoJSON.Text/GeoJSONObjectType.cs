// Stands in for GeoJSON.Text's GeoJSONObjectType: the GeoJSON "type" of a geometry.
namespace GeoJSON.Text;

public enum GeoJSONObjectType
{
    Point,
    MultiPoint,
    LineString,
    MultiLineString,
    Polygon,
    MultiPolygon,
}
