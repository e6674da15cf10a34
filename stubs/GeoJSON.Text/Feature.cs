// Stands in for GeoJSON.Text's Feature and FeatureCollection as read from a GeoJSON file.
using System.Text.Json.Serialization;
using GeoJSON.Text.Geometry;

namespace GeoJSON.Text.Feature;

public class Feature
{
    [JsonPropertyName("geometry")]
    [JsonConverter(typeof(GeometryConverter))]
    public IGeometryObject Geometry { get; set; }

    /// <summary>
    /// Values are JsonElement.
    /// </summary>
    [JsonPropertyName("properties")]
    public IDictionary<string, object> Properties { get; set; }
}

public class FeatureCollection
{
    [JsonPropertyName("features")]
    public List<Feature> Features { get; set; } = [];
}
