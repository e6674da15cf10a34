/*
 * Holds one STARS display's persisted state: the map view (Range defaults to 40), area and
 * position ids, DCB and weather-level toggles, ground target leader defaults, bookmarks, and the
 * current pref set. InputManager reads and edits CurrentPrefSet through the display context.
 */
using System.Collections.Generic;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;

/// <summary>
/// Serializable settings for a STARS display.
/// </summary>
public class StarsDisplaySettings : FacilitySpecificDisplaySettings, IEngineSettings, ISupportsTopDownMode
{
    public override DisplayType DisplayType => DisplayType.Stars;
    /// <summary>
    /// Fixed at 100 and read-only.
    /// </summary>
    public double MaxDepth => 100;
    public GeoPoint Center { get; set; }
    public double Range { get; set; } = 40;
    public double Rotation { get; set; }

    public string AreaId { get; set; }
    public string PositionId { get; set; }
    public bool IsDcbVisible { get; set; } = true;
    public bool TopDownModeEnabled { get; set; }
    public bool DisableMousePanZoom { get; set; }
    public bool DisplayWindsInSsa { get; set; }
    public bool ShowWx1 { get; set; }
    public bool ShowWx2 { get; set; }
    public bool ShowWx3 { get; set; }
    public bool ShowWx4 { get; set; }
    public bool ShowWx5 { get; set; }
    public bool ShowWx6 { get; set; }
    public List<string> VisibleMarkers { get; set; } = [];
    public LeaderDirection GroundTargetLeaderDirection { get; set; } = LeaderDirection.NE;
    public int GroundTargetLeaderLength { get; set; } = 1;
    /// <summary>
    /// Has no setter; bookmarks are added and removed in place.
    /// </summary>
    public List<StarsDisplayBookmark> Bookmarks { get; } = [];
    /// <summary>
    /// A new default PrefSet is used until one is assigned.
    /// </summary>
    public PrefSet CurrentPrefSet { get; set; } = new();
}
