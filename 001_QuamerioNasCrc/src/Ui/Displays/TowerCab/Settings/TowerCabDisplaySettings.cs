/*
 * Holds the options of one tower cab display: the view geometry that the render engine reads
 * through IEngineSettings, and the data block, status text, background image, mouse and colour
 * choices that the settings dialog edits. The defaults show data blocks and status text at size
 * 14, white on black, with the leader to the NE.
 */
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;

public class TowerCabDisplaySettings : FacilitySpecificDisplaySettings, IEngineSettings
{
    public override DisplayType DisplayType => DisplayType.TowerCab;
    /// <summary>
    /// Fixed and read-only, so saved settings cannot change it.
    /// </summary>
    public double MaxDepth => 10;

    /// <summary>
    /// Null until the display first opens; the context then centers the view on the tower.
    /// </summary>
    public GeoPoint Center { get; set; } = null!;
    /// <summary>
    /// Range and Rotation stay zero until the display context fills them, along with Center, from
    /// the facility's default zoom range and rotation.
    /// </summary>
    public double Range { get; set; }
    public double Rotation { get; set; }

    public CallsignDisplay CallsignDisplay { get; set; } = CallsignDisplay.Full;
    public bool ShowDataBlocks { get; set; } = true;
    public int DataBlockFontSize { get; set; } = 14;
    public bool ShowTypeCodeAndAltitude { get; set; }
    public LeaderDirection LeaderDirection { get; set; } = LeaderDirection.NE;
    public int LeaderLength { get; set; } = 1;

    public bool StatusTextAtTop { get; set; } = true;
    public bool ShowStatusText { get; set; } = true;
    public int StatusTextFontSize { get; set; } = 14;
    public bool ShowFullMetar { get; set; }

    public bool ShowBackgroundImage { get; set; } = true;
    public bool ShowHighResBackgroundImage { get; set; } = true;
    public bool ShowAirportDiagram { get; set; } = true;
    public int BackgroundImageBrightness { get; set; } = 100;

    public bool DisableMousePanZoom { get; set; }
    public bool ZoomToCursor { get; set; }

    public Color BackgroundColor { get; set; } = Color.Black;
    public Color DataBlockColor { get; set; } = Color.White;
    public Color AircraftColor { get; set; } = Color.White;
    public Color StatusTextColor { get; set; } = Color.White;
}
