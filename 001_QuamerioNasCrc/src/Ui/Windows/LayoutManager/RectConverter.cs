/*
 * Converts a Rect to and from a comma-separated string for Newtonsoft.Json, using the invariant
 * culture so a saved profile reads back the same under any locale.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace Quamerio.Nas.Crc.Ui.Windows.LayoutManager;

/// <summary>
/// Stores a Rect as the string "x,y,width,height" (invariant culture).
/// </summary>
public class RectConverter : JsonConverter<Rect>
{
    public override void WriteJson(JsonWriter writer, Rect value, JsonSerializer serializer)
    {
        // For example, Rect(10, 20, 400, 250) is written as "10,20,400,250".
        writer.WriteValue(string.Join(",", new[] { value.X, value.Y, value.Width, value.Height }
            .Select(v => v.ToString(CultureInfo.InvariantCulture))));
    }

    public override Rect ReadJson(JsonReader reader, Type objectType, Rect existingValue, bool hasExistingValue,
        JsonSerializer serializer)
    {
        // A null token, a part that is not a number, or fewer than four parts makes this throw;
        // any parts after the fourth are ignored.
        var parts = ((string)reader.Value!).Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        return new Rect(parts[0], parts[1], parts[2], parts[3]);
    }
}
