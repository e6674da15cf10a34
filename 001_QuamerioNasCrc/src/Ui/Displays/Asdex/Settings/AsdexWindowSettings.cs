using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;

/// <summary>
///     Represents settings for an ASDE-X display window.
/// </summary>
public class AsdexWindowSettings : IEngineSettings
{
    /// <inheritdoc />
    public DisplayType DisplayType => DisplayType.Asdex;
    
    /// <summary>
    ///     The maximum depth of this window
    /// </summary>
    [JsonIgnore]
    public double MaxDepth { get; } = 10;

    /// <summary>
    ///     The bounds of this window.
    /// </summary>
    public AsdexWindowBounds Bounds { get; set; }

    /// <summary>
    /// Newtonsoft.Json uses this public parameterless constructor when loading. Bounds is created
    /// here so it is not null when the saved JSON has no bounds.
    /// </summary>
    public AsdexWindowSettings()
    {
        Bounds = new AsdexWindowBounds();
    }

    /// <summary>
    /// Only Range and Rotation come from defaultSettings, which must not be null. Every other
    /// setting starts at its initializer value.
    /// </summary>
    public AsdexWindowSettings(AsdexWindowBounds bounds, GeoPoint center, AsdexWindowSettings defaultSettings)
    {
        Bounds = bounds;
        Center = center;

        Range = defaultSettings.Range;
        Rotation = defaultSettings.Rotation;
    }

    /// <summary>
    /// Used only when no default settings are supplied, or when the saved JSON has no range.
    /// </summary>
    public double Range { get; set; } = 100;

    /// <summary>
    /// The center position of this window.
    /// </summary>
    public GeoPoint Center { get; set; }

    /// <summary>
    /// The rotation of this window.
    /// </summary>
    public double Rotation { get; set; }

    /// <summary>
    /// Whether to enable anti-aliasing for this window.
    /// </summary>
    public bool EnableAntiAliasing { get; init; }

    /// <summary>
    /// Whether this window should show history trails.
    /// </summary>
    public bool ShowHistory { get; set; }

    /// <summary>
    /// Whether to show the vector line for tracks.
    /// </summary>
    public bool ShowVectorLine { get; set; }

    // brightness
    public int BackgroundBrightness { get; set; } = 95;
    public int HoldBarsBrightness { get; set; } = 95;
    public int MovementAreasBrightness { get; set; } = 95;
    public int TrackBrightness { get; set; } = 95;
    public int DataBlocksBrightness { get; set; } = 95;
    public int TempMapAreasBrightness { get; set; } = 95;
    public int TempMapTextBrightness { get; set; } = 95;

    // datablocks
    public List<DataBlockTraitArea> DataBlockTraitAreas { get; } = [];
    
    public bool ShowDataBlocks { get; set; } = true;
    public bool FullDataBlocks { get; set; } = true;
    public int DataBlockCharSize { get; set; } = 2;
    public int TempDataCharSize { get; set; } = 2;

    // tracks
    public int HistoryLength { get; set; } = 7;
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.N;
    public int LeaderLength { get; set; } = 2;

    // other
    /// <inheritdoc />
    public string Id { get; init; } = Ulid.NewUlid().ToString();

    /// <summary>
    /// Not saved, so every loaded window starts with IsHidden false.
    /// </summary>
    [JsonIgnore]
    public bool IsHidden { get; set; }
}
