/*
 * Reads typed values from a GeoJSON feature's property map, returning a caller-supplied default
 * when the map is missing, the key is absent, the value is null, or the JSON has the wrong kind.
 * Property values are cast to JsonElement, so they are expected as System.Text.Json produced them.
 * The defaults-flag getters and the style, size and offset getters are the pieces combined by
 * FeatureCollectionExtensions to build element defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.Json;
using GeoJSON.Text.Feature;
using Serilog;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Extensions;

public static class FeatureExtensions
{
    public static LineStyle GetLineStyle(this Feature feature, LineStyle defaultValue)
    {
        var stringValue = GetStringPropertyValue("style", feature);
        if (stringValue == null) return defaultValue;

        // Parsing ignores case, so "dashed" and "Dashed" give the same member. Enum.TryParse also
        // accepts a numeric string.
        return Enum.TryParse<LineStyle>(stringValue, true, out var result) ? result : defaultValue;
    }

    public static SymbolStyle GetSymbolStyle(this Feature feature, SymbolStyle defaultValue)
    {
        var stringValue = GetStringPropertyValue("style", feature);
        if (stringValue == null) return defaultValue;

        return Enum.TryParse<SymbolStyle>(stringValue, true, out var result) ? result : defaultValue;
    }

    public static Color GetColor(this Feature feature, Color defaultValue)
    {
        var stringValue = GetStringPropertyValue("color", feature);
        if (stringValue == null) return defaultValue;

        try
        {
            // FromHtml reads hex forms such as "#FF0000" as well as known color names. Any string
            // it cannot parse falls back to the default.
            return ColorTranslator.FromHtml(stringValue);
        }
        catch
        {
            return defaultValue;
        }
    }

    public static int GetSize(this Feature feature, int defaultValue)
    {
        return GetIntegerProperty("size", feature, defaultValue);
    }

    public static int GetThickness(this Feature feature, int defaultValue)
    {
        return GetIntegerProperty("thickness", feature, defaultValue);
    }

    public static int GetBcg(this Feature feature, int defaultValue)
    {
        return GetIntegerProperty("bcg", feature, defaultValue);
    }

    public static int GetZIndex(this Feature feature)
    {
        // No caller default is taken here, so features without a usable zIndex all sort as 0.
        return GetIntegerProperty("zIndex", feature, 0);
    }

    public static int GetXOffset(this Feature feature, int defaultValue)
    {
        return GetIntegerProperty("xOffset", feature, defaultValue);
    }

    public static int GetYOffset(this Feature feature, int defaultValue)
    {
        return GetIntegerProperty("yOffset", feature, defaultValue);
    }

    public static bool GetUnderline(this Feature feature, bool defaultValue)
    {
        return GetBoolProperty("underline", feature, defaultValue);
    }

    public static bool GetOpaque(this Feature feature, bool defaultValue)
    {
        return GetBoolProperty("opaque", feature, defaultValue);
    }

    public static bool GetIsLineDefaults(this Feature feature)
    {
        return GetBoolProperty("isLineDefaults", feature, false);
    }

    public static bool GetIsTextDefaults(this Feature feature)
    {
        return GetBoolProperty("isTextDefaults", feature, false);
    }

    public static bool GetIsSymbolDefaults(this Feature feature)
    {
        return GetBoolProperty("isSymbolDefaults", feature, false);
    }

    public static bool GetIsDefaults(this Feature feature)
    {
        // True when any one of the three flags is set, for callers that only need to know whether
        // a feature is a defaults carrier.
        return feature.GetIsLineDefaults() || feature.GetIsTextDefaults() || feature.GetIsSymbolDefaults();
    }

    public static List<int> GetFilters(this Feature feature, List<int> defaultFilters)
    {
        if (feature.Properties == null) return defaultFilters;
        if (!feature.Properties.TryGetValue("filters", out var value)) return defaultFilters;
        if (value == null) return defaultFilters;

        // The list is built fresh and returned only when complete, so a partly read array never
        // leaks out.
        var filters = new List<int>();
        var json = (JsonElement)value;

        try
        {
            foreach (var entry in json.EnumerateArray())
            {
                filters.Add(entry.GetInt32());
            }

            // An empty array also yields the defaults, so a feature cannot clear inherited
            // filters. For example, [1, 2] gives [1, 2], while [1, "x"] throws on "x" and gives
            // the defaults.
            return filters.Count != 0 ? filters : defaultFilters;
        }
        catch
        {
            return defaultFilters;
        }
    }

    public static List<string> GetTextLines(this Feature feature)
    {
        var result = new List<string>();
        if (feature.Properties == null) return result;
        if (!feature.Properties.TryGetValue("text", out var value)) return result;
        if (value == null) return result;

        var json = (JsonElement)value;

        try
        {
            foreach (var entry in json.EnumerateArray())
            {
                // JSON null entries become empty lines. A non-string entry throws, and the catch
                // keeps the lines read so far, so ["A", 5, "B"] gives ["A"].
                result.Add(entry.GetString() ?? "");
            }
        }
        catch (Exception e)
        {
            Log.Error(e, e.Message);
        }

        return result;
    }

    private static int GetIntegerProperty(string propertyName, Feature feature, int defaultValue)
    {
        if (feature.Properties == null) return defaultValue;
        if (!feature.Properties.TryGetValue(propertyName, out var value)) return defaultValue;
        if (value == null) return defaultValue;

        try
        {
            var json = (JsonElement)value;
            // GetInt32 throws for strings, fractions such as 2.5, or values outside the Int32
            // range, and each of these returns the default.
            return json.GetInt32();
        }
        catch
        {
            return defaultValue;
        }
    }

    private static bool GetBoolProperty(string propertyName, Feature feature, bool defaultValue)
    {
        if (feature.Properties == null) return defaultValue;
        if (!feature.Properties.TryGetValue(propertyName, out var value)) return defaultValue;
        if (value == null) return defaultValue;

        try
        {
            var json = (JsonElement)value;
            // Only JSON true or false are read. The string "true" throws and gives the default.
            return json.GetBoolean();
        }
        catch
        {
            return defaultValue;
        }
    }

    private static string? GetStringPropertyValue(string propertyName, Feature feature)
    {
        if (feature.Properties == null) return null;
        if (!feature.Properties.TryGetValue(propertyName, out var value)) return null;
        if (value == null) return null;

        try
        {
            var json = (JsonElement)value;
            // A JSON number or boolean throws here and is reported as null, so callers treat it
            // the same as a missing property.
            return json.GetString();
        }
        catch
        {
            return null;
        }
    }
}
