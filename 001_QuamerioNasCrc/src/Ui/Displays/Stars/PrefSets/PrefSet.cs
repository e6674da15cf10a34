/*
 * Holds one named set of STARS display preferences as plain settable properties, each starting at
 * its default, and is shaped for Newtonsoft.Json (de)serialization. Other display code reads these
 * values directly; the waypoint marker, for example, reads the list brightness and tool character
 * size every time it draws. Three helper methods test the flag-enum properties for visible lists,
 * SSA fields and GI text lines.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;
using Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;

/// <summary>
/// Represents a named collection of display preferences, such as the display center, range,
/// brightness levels, character sizes, list locations and filters.
/// </summary>
public class PrefSet
{
    /// <summary>
    /// A new PrefSet built in code gets this value as its Version, which lets it be told apart from
    /// deserialized data that carries no version.
    /// </summary>
    public const int CURRENT_VERSION = 2;

    public string Id { get; set; }

    public string Name { get; set; }

    public GeoPoint DisplayCenter { get; set; }

    public bool DisplayOffCenter { get; set; }

    public GeoPoint RangeRingCenter { get; set; }

    public bool RangeRingsOffCenter { get; set; }

    /// <summary>
    /// The two attributes make a JSON document that has no Version property deserialize to 0, while
    /// a PrefSet created with new still gets CURRENT_VERSION (2). A stored set missing the field
    /// therefore reads as version 0, not 2.
    /// </summary>
    [DefaultValue(0)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int Version { get; set; } = CURRENT_VERSION;

    /// <summary>
    /// Range and PtlLength are doubles while the other numeric preferences are ints.
    /// </summary>
    public double Range { get; set; } = 50;

    public int RangeRingSpacing { get; set; } = 5;

    public LeaderDirection LeaderDirTracked { get; set; } = LeaderDirection.N;

    public LeaderDirection LeaderDirAssociated { get; set; } = LeaderDirection.N;

    public LeaderDirection LeaderDirUnassociated { get; set; } = LeaderDirection.N;

    public int LeaderLength { get; set; } = 2;

    public int HistoryCount { get; set; } = 5;

    public double PtlLength { get; set; } = 3;

    public bool PtlOwn { get; set; }

    public bool PtlAll { get; set; }

    public SystemListTypes VisibleLists { get; set; } = SystemListTypes.Standard;

    public SsaFields VisibleSsaFields { get; set; } = SsaFields.All;

    public GiTextLines VisibleGiTextLines { get; set; } = GiTextLines.All;

    public VideoMapListType SelectedVideoMapListType { get; set; }

    /// <summary>
    /// IsSsaFieldVisible reads only VisibleSsaFields, so this flag can be false even when
    /// VisibleSsaFields is All, its default.
    /// </summary>
    public bool AllSsaFieldsVisible { get; set; } = false;

    public bool QuickLookAll { get; set; }

    public bool QuickLookAllPlus { get; set; }

    /// <summary>
    /// The ScopeMarkerWaypoint passes BrightnessLst to RenderUtils.ApplyColorBrightness to scale
    /// its color. The other Brightness values are stored here in the same way, each with its own
    /// default.
    /// </summary>
    public int BrightnessDcb { get; set; } = 100;

    public int BrightnessMpa { get; set; } = 40;

    public int BrightnessMpb { get; set; } = 25;

    public int BrightnessFdb { get; set; } = 100;

    public int BrightnessLst { get; set; } = 75;

    public int BrightnessPos { get; set; } = 80;

    public int BrightnessLdb { get; set; } = 100;

    public int BrightnessOth { get; set; } = 100;

    public int BrightnessTls { get; set; } = 40;

    public int BrightnessRr { get; set; } = 15;

    public int BrightnessCmp { get; set; } = 45;

    public int BrightnessBcn { get; set; } = 55;

    public int BrightnessPri { get; set; } = 100;

    public int BrightnessHst { get; set; } = 60;

    public int BrightnessWx { get; set; } = 30;

    public int BrightnessWxc { get; set; } = 15;

    /// <summary>
    /// CharSizeTools is the size used for a waypoint's symbol label and for measuring its character
    /// height.
    /// </summary>
    public int CharSizeDataBlocks { get; set; } = 2;

    public int CharSizeLists { get; set; } = 2;

    public int CharSizeDcb { get; set; } = 1;

    public int CharSizeTools { get; set; } = 2;

    public int CharSizePositionSymbols { get; set; } = 2;

    public DcbLocation DcbLocation { get; set; }

    /// <summary>
    /// The list and area locations use both positive and negative coordinates, so their origin is
    /// not the top-left corner.
    /// </summary>
    public Point PreviewAreaLocation { get; set; } = new(80, 370);

    public Point SsaLocation { get; set; } = new(80, 90);

    public Point TabListLocation { get; set; } = new(-340, 250);

    public Point VfrListLocation { get; set; } = new(-340, -310);

    public Point LaCaMciListLocation { get; set; } = new(-340, -190);

    public Point CoastSuspendListLocation { get; set; } = new(-340, -440);

    public Point SignOnListLocation { get; set; } = new(-340, 80);

    public Point VideoMapListLocation { get; set; } = new(400, 90);

    public Point CrdaListLocation { get; set; } = new(80, -180);

    public Point TowerList1Location { get; set; } = new(80, -330);

    public Point TowerList2Location { get; set; } = new(280, -330);

    public Point TowerList3Location { get; set; } = new(280, -180);

    /// <summary>
    /// Keyed by string and empty by default, so a new set has no per-list configuration until one
    /// is added.
    /// </summary>
    public Dictionary<string, SystemListConfiguration> ListConfigurations { get; set; } = [];

    public int TabListSize { get; set; } = 6;

    public int CoastSuspendListSize { get; set; } = 3;

    public int VfrListSize { get; set; } = 3;

    public int TowerList1Size { get; set; } = 10;

    public int TowerList2Size { get; set; } = 10;

    public int TowerList3Size { get; set; } = 10;

    public List<int> SelectedVideoMapIds { get; set; } = [];

    /// <summary>
    /// Both altitude filters start with the same bounds, 0 and 999, as separate AltitudeBlock
    /// instances.
    /// </summary>
    public AltitudeBlock AltitudeFilterUnassociated { get; set; } = new(0, 999);

    public AltitudeBlock AltitudeFilterAssociated { get; set; } = new(0, 999);

    /// <summary>
    /// Kept as lists separate from the QuickLookAll and QuickLookAllPlus flags, which are plain
    /// booleans.
    /// </summary>
    public List<Tcp> QuickLookedTcps { get; set; } = [];

    public List<Tcp> QuickLookedTcpsPlus { get; set; } = [];

    public List<string> SelectedBeaconCodes { get; set; } = [];

    public bool DisplayTpaSize { get; set; } = true;

    public bool DisplayTpaIntrail { get; set; } = true;

    public bool DisplayTpaAlertCones { get; set; } = true;

    public bool DisplayTpaMonitorCones { get; set; } = true;

    public bool AudibleDepartureReleaseAlarm { get; set; } = true;

    /// <summary>
    /// True only when every bit of listType is set in VisibleLists. For example, if VisibleLists
    /// holds A|B, asking for A gives true, but asking for A|C gives false because C is missing. The
    /// two methods below follow the same rule.
    /// </summary>
    public bool IsListVisible(SystemListTypes listType) => (VisibleLists & listType) == listType;

    public bool IsSsaFieldVisible(SsaFields field) => (VisibleSsaFields & field) == field;

    public bool IsGiTextLineVisible(GiTextLines line) => (VisibleGiTextLines & line) == line;
}
