/*
 * Holds the persisted state of one ERAM display, serialized with Newtonsoft.Json, and also acts as
 * the engine's settings. Properties marked JsonIgnore are not saved. These are the max depth, the
 * centerline visibility map and its reset flag. The two group precedence lists give the
 * front-to-back order of opaque and semi-transparent views. The display expands its pick order
 * from them, and DisplayOnTop reorders them.
 */
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

/// <summary>
/// The saved settings of one ERAM display: map position, toolbar and filter state, brightness and
/// font sizes, views and tear-offs.
/// </summary>
public class EramDisplaySettings : FacilitySpecificDisplaySettings, IEngineSettings, ISupportsTopDownMode
{
    public override DisplayType DisplayType => DisplayType.Eram;

    [JsonIgnore]
    public double MaxDepth => 100;

    public GeoPoint? Center { get; set; }
    public double Range { get; set; } = 200;
    public double Rotation { get; set; }
    public bool TopDownModeEnabled { get; set; }

    public List<EramDisplayBookmark> Bookmarks { get; set; } = [];

    public string? ActiveGeoMap { get; set; }
    public MapFilters MapFilters { get; set; }
    public RadarFilters RadarFilters { get; set; }
    public DbFieldFilters DbFieldFilters { get; set; }
    public DbFieldOverrides DbFieldOverrides { get; set; }
    public DbFieldFilters? FourthLineOverride { get; set; }

    /// <summary>
    /// Each dictionary is copied from its default table, so changing one display's values leaves
    /// the shared defaults and other displays untouched.
    /// </summary>
    public Dictionary<Bcg, int> Bcgs { get; set; } = new(BcgExtensions.DEFAULTS);
    public Dictionary<BcgModifier, int> BcgModifiers { get; set; } = new(BcgExtensions.MODIFIER_DEFAULTS);
    public Dictionary<FontSize, int> FontSizes { get; set; } = new(FontSizeExtensions.DEFAULTS);

    public bool MasterToolbarVisible { get; set; } = true;
    public bool RaiseMasterToolbar { get; set; }
    public int DeclutterLevel { get; set; }
    public int CursorSize { get; set; } = 3;
    public int LeaderLength { get; set; } = 1;
    public int HistoryCount { get; set; } = 5;
    public int NexradLevels { get; set; }
    public RdbOffset RdbOffset { get; set; } = RdbOffset.D45;
    public AltitudeBlock AltitudeLimitsTargets { get; set; } = new(0, 999);
    public AltitudeBlock AltitudeLimitsLdbs { get; set; } = new(0, 999);
    public bool ShowCrrFix { get; set; } = true;
    public ChecklistType ActiveChecklist { get; set; }

    public global::Quamerio.Nas.Common.LeaderDirection GroundTargetLeaderDirection { get; set; } = global::Quamerio.Nas.Common.LeaderDirection.NE;
    public int GroundTargetLeaderLength { get; set; } = 1;

    public List<string> VisibleMarkers { get; set; } = [];
    public bool ShowAsrSites { get; set; }
    public List<CenterlineInfo> VisibleCenterlines { get; set; } = [];
    /// <summary>
    /// Not saved. ResetCenterlines empties it, while the saved VisibleCenterlines list is kept.
    /// </summary>
    [JsonIgnore]
    public Dictionary<CenterlineInfo, bool> ShowCenterlines { get; set; } = [];
    public Color CenterlineRgb { get; set; } = Color.White;

    [JsonIgnore]
    public bool CenterlineResetTriggered { get; set; }

    public List<string> RequestedAltimeters { get; set; } = [];
    public List<string> RequestedWeatherReports { get; set; } = [];

    public CrrViewSettings CrrViewSettings { get; set; } = new();
    public BeaconCodeViewSettings BeaconCodeViewSettings { get; set; } = new();
    public AltimeterSettingsViewSettings AltimeterSettingsViewSettings { get; set; } = new();
    public WeatherStationReportViewSettings WeatherStationReportViewSettings { get; set; } = new();
    public ChecklistViewSettings ChecklistViewSettings { get; set; } = new();
    public TimeViewSettings TimeViewSettings { get; set; } = new();
    public McaViewSettings McaViewSettings { get; set; } = new();
    public ResponseAreaViewSettings ResponseAreaViewSettings { get; set; } = new();

    /// <summary>
    /// Auto type name handling writes the concrete type whenever it differs from TearoffBase, so
    /// each tear-off is read back as its own subclass.
    /// </summary>
    [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
    public List<TearoffBase> Tearoffs { get; set; } = [];

    public List<string> TearoffButtonsMenuOrder { get; set; } = [];

    /// <summary>
    /// Index 0 is the front. DisplayOnTop inserts there, and the display's pick order walks from
    /// index 0, so front views are offered input first.
    /// </summary>
    public List<DisplayPrecedenceManager.DisplayPrecedenceSpec> OpaqueGroupDisplayPrecedences { get; set; } = [];
    public List<DisplayPrecedenceManager.DisplayPrecedenceSpec> SemiTransparentGroupDisplayPrecedences { get; set; } = [];

    public void DisplayOnTop(DisplayPrecedenceManager.DisplayPrecedence precedence) =>
        DisplayOnTop(new DisplayPrecedenceManager.DisplayPrecedenceSpec(precedence));

    /// <summary>
    /// Moves the view to the front of its opaque or semi-transparent group, adding it if missing.
    /// A view in neither group, such as the MCA or the response area, is left as it is.
    /// </summary>
    public void DisplayOnTop(DisplayPrecedenceManager.DisplayPrecedenceSpec spec)
    {
        if (!spec.Precedence.IsOpaqueView() && !spec.Precedence.IsSemiTransparentView())
            return;
        var group = spec.Precedence.IsOpaqueView() ? OpaqueGroupDisplayPrecedences : SemiTransparentGroupDisplayPrecedences;
        // Removing and then inserting at index 0 leaves the spec once, at the front. For example,
        // [B, A] with spec A becomes [A, B], and a spec that is absent is simply added. A match is
        // found by the spec type's equality.
        group.Remove(spec);
        group.Insert(0, spec);
    }

    public void ResetCenterlines()
    {
        ShowCenterlines.Clear();
        CenterlineResetTriggered = false;
    }
}
