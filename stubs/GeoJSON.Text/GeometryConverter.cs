// Stands in for GeoJSON.Text's geometry converter: reads a GeoJSON geometry object with System.Text.Json.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GeoJSON.Text.Geometry;

public class GeometryConverter : JsonConverter<IGeometryObject>
{
    public override IGeometryObject Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var document = JsonDocument.ParseValue(ref reader);
        var root = document.RootElement;
        if (root.ValueKind == JsonValueKind.Null)
            return null;

        // Any type name other than these six geometries throws here, whereas GeoJSON.Text also
        // reads GeometryCollection.
        var type = Enum.Parse<GeoJSONObjectType>(root.GetProperty("type").GetString()!);
        var c = root.GetProperty("coordinates");
        return type switch
        {
            GeoJSONObjectType.Point => new Point(ReadPosition(c)),
            GeoJSONObjectType.MultiPoint => new MultiPoint(c.EnumerateArray().Select(p => new Point(ReadPosition(p)))),
            GeoJSONObjectType.LineString => ReadLineString(c),
            GeoJSONObjectType.MultiLineString => new MultiLineString(c.EnumerateArray().Select(ReadLineString)),
            GeoJSONObjectType.Polygon => ReadPolygon(c),
            _ => new MultiPolygon(c.EnumerateArray().Select(ReadPolygon)),
        };
    }

    /// <summary>
    /// Writing always throws in this stub, unlike GeoJSON.Text, which serializes geometries back to
    /// GeoJSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IGeometryObject value, JsonSerializerOptions options)
        => throw new NotSupportedException();

    private static IPosition ReadPosition(JsonElement e)
        => new Position(e[1].GetDouble(), e[0].GetDouble(), e.GetArrayLength() > 2 ? e[2].GetDouble() : null);

    private static LineString ReadLineString(JsonElement e) => new(e.EnumerateArray().Select(ReadPosition));

    private static Polygon ReadPolygon(JsonElement e) => new(e.EnumerateArray().Select(ReadLineString));
}
