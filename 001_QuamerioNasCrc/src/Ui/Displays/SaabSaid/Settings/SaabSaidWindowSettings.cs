/*
 * Holds the settings of one SAAB SAID window, serialised with Newtonsoft.Json and passed to the
 * render engine as IEngineSettings. DisplayType is fixed, and MaxDepth and IsHidden are ignored by
 * serialisation. Each instance gets a new ULID Id unless one is supplied at init. The second
 * constructor seeds an inset's view from another window.
 */
using Newtonsoft.Json;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

/// <summary>
/// The saved settings of one SAAB SAID window, the main window or an inset.
/// </summary>
public class SaabSaidWindowSettings : IEngineSettings
{
    public DisplayType DisplayType => DisplayType.SaabSaid;

    [JsonIgnore]
    public double MaxDepth { get; } = 10;

    public SaabSaidWindowBounds Bounds { get; set; }

    public SaabSaidWindowSettings()
    {
        // Gives a default-constructed window non-null bounds.
        Bounds = new SaabSaidWindowBounds();
    }

    /// <summary>
    /// A new inset takes its range and rotation from the window it is opened from.
    /// </summary>
    public SaabSaidWindowSettings(SaabSaidWindowBounds bounds, GeoPoint center, SaabSaidWindowSettings defaultSettings)
    {
        Bounds = bounds;
        Center = center;
        // Only range and rotation are copied. Every other setting of the inset keeps its default.
        Range = defaultSettings.Range;
        Rotation = defaultSettings.Rotation;
    }

    /// <summary>
    /// Defaults to 100 unless a constructor copies another window's range.
    /// </summary>
    public double Range { get; set; } = 100;
    public GeoPoint Center { get; set; }
    public double Rotation { get; set; }

    public bool ShowHistory { get; set; }
    public bool ShowVectorLine { get; set; }
    public bool ShowRangeRings { get; set; }
    public int RangeRingsScale { get; set; } = 10;
    public bool LabelDeconflictEnabled { get; set; }

    public int BackgroundBrightness { get; set; } = 95;
    public int HoldBarsBrightness { get; set; } = 95;
    public int MovementAreasBrightness { get; set; } = 95;
    public int TrackBrightness { get; set; } = 95;
    public int DataBlocksBrightness { get; set; } = 95;
    public int TempMapAreasBrightness { get; set; } = 95;
    public int TempMapTextBrightness { get; set; } = 95;

    public List<DataBlockTraitArea> DataBlockTraitAreas { get; } = [];
    public bool ShowDataBlocks { get; set; } = true;
    public bool FullDataBlocks { get; set; } = true;
    public int DataBlockCharSize { get; set; } = 2;
    public int TempDataCharSize { get; set; } = 2;

    public int HistoryLength { get; set; } = 7;
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.N;
    public int LeaderLength { get; set; } = 2;

    /// <summary>
    /// A fresh ULID for each construction unless one is set at init. The trait area events in
    /// PrefSetManager carry this id.
    /// </summary>
    public string Id { get; init; } = Ulid.NewUlid().ToString();

    /// <summary>
    /// Not saved, so every loaded window starts shown.
    /// </summary>
    [JsonIgnore]
    public bool IsHidden { get; set; }
}
