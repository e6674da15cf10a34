/*
 * Scans a feature collection for features flagged as line, text or symbol defaults and folds their
 * properties into three fresh defaults objects. Each update passes the current value as the
 * fallback, so a flagged feature only overrides the properties it actually sets. A single feature
 * may carry more than one flag and then feeds several objects.
 */
using GeoJSON.Text.Feature;
using Quamerio.Nas.Data.VideoMaps;

namespace Quamerio.Nas.Crc.Ui.Extensions;

public static class FeatureCollectionExtensions
{
    public static void DetermineElementDefaults(this FeatureCollection featureCollection,
        out LineDefaults lineDefaults, out SymbolDefaults symbolDefaults, out TextDefaults textDefaults)
    {
        lineDefaults = new LineDefaults();
        symbolDefaults = new SymbolDefaults();
        textDefaults = new TextDefaults();

        // Features are read in order, so when two flagged features set the same property, the
        // later one wins. With sizes 12 then 14, the result is 14.
        foreach (var feature in featureCollection.Features)
        {
            if (feature.GetIsLineDefaults()) UpdateLineDefaultsFromFeature(lineDefaults, feature);
            if (feature.GetIsTextDefaults()) UpdateTextDefaultsFromFeature(textDefaults, feature);
            if (feature.GetIsSymbolDefaults()) UpdateSymbolDefaultsFromFeature(symbolDefaults, feature);
        }
    }

    private static void UpdateLineDefaultsFromFeature(LineDefaults defaults, Feature feature)
    {
        // When the feature has no usable filters, the existing list instance is handed back
        // unchanged rather than copied.
        defaults.Filters = feature.GetFilters(defaults.Filters);
        defaults.Bcg = feature.GetBcg(defaults.Bcg);
        defaults.Style = feature.GetLineStyle(defaults.Style);
        defaults.Thickness = feature.GetThickness(defaults.Thickness);
    }

    private static void UpdateTextDefaultsFromFeature(TextDefaults defaults, Feature feature)
    {
        defaults.Filters = feature.GetFilters(defaults.Filters);
        defaults.Bcg = feature.GetBcg(defaults.Bcg);
        // Text and symbol sizes are read from the same "size" key but stored on separate objects,
        // so one feature flagged for both sets both.
        defaults.Size = feature.GetSize(defaults.Size);
        defaults.Underline = feature.GetUnderline(defaults.Underline);
        defaults.Opaque = feature.GetOpaque(defaults.Opaque);
        defaults.XOffset = feature.GetXOffset(defaults.XOffset);
        defaults.YOffset = feature.GetYOffset(defaults.YOffset);
    }

    private static void UpdateSymbolDefaultsFromFeature(SymbolDefaults defaults, Feature feature)
    {
        defaults.Filters = feature.GetFilters(defaults.Filters);
        defaults.Bcg = feature.GetBcg(defaults.Bcg);
        defaults.Style = feature.GetSymbolStyle(defaults.Style);
        defaults.Size = feature.GetSize(defaults.Size);
    }
}
