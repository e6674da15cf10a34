/*
 * Reads polymorphic display settings from JSON: it looks up the stored DisplayType and fills a new
 * instance of the matching concrete class. CanWrite is false, so the serializer writes these
 * objects in its default way.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// Reads a display's settings as the class whose DisplayType matches the stored one.
/// </summary>
public class DisplaySettingsConverter : JsonConverter
{
    /// <summary>
    /// Built once, on first use, by creating one instance of each concrete DisplaySettings subclass
    /// in the assembly through its parameterless constructor. If two classes report the same
    /// DisplayType, ToDictionary throws.
    /// </summary>
    private static readonly Lazy<Dictionary<DisplayType, Type>> sTypes = new(() =>
        typeof(DisplaySettings).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(DisplaySettings)) && !t.IsAbstract)
            .ToDictionary(t => ((DisplaySettings)Activator.CreateInstance(t)!).DisplayType));

    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => typeof(DisplaySettings).IsAssignableFrom(objectType);

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        // A JSON null reads as a null object.
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var json = JObject.Load(reader);
        // A missing DisplayType property throws here.
        var displayType = json[nameof(DisplaySettings.DisplayType)]?.ToObject<DisplayType>()
                          ?? throw new JsonSerializationException("Display settings have no display type.");
        if (!sTypes.Value.TryGetValue(displayType, out var type))
        {
            throw new JsonSerializationException($"Unknown display type {displayType}.");
        }

        // Populate fills the instance without coming back through this converter.
        var settings = Activator.CreateInstance(type)!;
        serializer.Populate(json.CreateReader(), settings);
        return settings;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) =>
        throw new NotSupportedException();
}
