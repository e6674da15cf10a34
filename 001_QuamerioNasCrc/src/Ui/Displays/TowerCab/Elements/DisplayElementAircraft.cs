/*
 * Draws each aircraft below the configured ceiling with a polygon built once per icon, then
 * records its screen location and data block rectangle on the aircraft object. HandleMouseDown
 * tests clicks against those recorded values, so hits follow the last render pass. Initialize must
 * run before Render so the icon lookup succeeds, and Dispose hands the polygons back to the
 * engine.
 */
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Aircraft;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// Aircraft below the facility's visibility ceiling, drawn to scale with their data blocks; a
/// left click on one slews it.
/// </summary>
public class DisplayElementAircraft : BaseDisplayElement, IDisplayElement, IInputSink
{
    private const double Z_COORD = -3;
    private const int HIT_RADIUS = 10;

    private readonly ITowerCabAircraftRepository mAircraftRepository;
    private readonly IInputManager mInputManager;
    private readonly Dictionary<AircraftIcon, Polygon> mIcons = [];

    /// <summary>
    /// Input priority of this sink among the tower cab input sinks; the canvas element reports 100.
    /// </summary>
    public int InputPriority => 2;

    public DisplayElementAircraft(TowerCabDisplayContext displayContext, ITowerCabAircraftRepository aircraftRepository,
        IInputManager inputManager) : base(displayContext)
    {
        mAircraftRepository = aircraftRepository;
        mInputManager = inputManager;
    }

    public override Task Initialize()
    {
        // A polygon is built for every defined AircraftIcon value, so Render's lookup by
        // aircraft.Icon finds one for each of them.
        foreach (var icon in Enum.GetValues<AircraftIcon>())
        {
            mIcons[icon] = mDisplayContext.Engine.ConstructPolygon(icon.GetPoints(), Z_COORD, DisplaySettings.AircraftColor);
        }

        return Task.CompletedTask;
    }

    private IEnumerable<TowerCabAircraft> VisibleAircraft =>
        mAircraftRepository.GetAllBelow(mDisplayContext.Configuration.AircraftVisibilityCeiling);

    public override void Render()
    {
        var engine = mDisplayContext.Engine;
        foreach (var aircraft in VisibleAircraft)
        {
            engine.RenderAtGeoPoint(mIcons[aircraft.Icon], aircraft.Location, aircraft.TrueHeading,
                options: new PolygonRenderOptions(Color: DisplaySettings.AircraftColor));
            // Stored so that mouse hits are compared against where the aircraft was last drawn.
            aircraft.ScreenLocation = engine.GeoPointToPoint(aircraft.Location);

            var text = GetDataBlockText(aircraft, DisplaySettings);
            if (!DisplaySettings.ShowDataBlocks || !aircraft.ShowDataBlock || text.Length == 0)
            {
                // An empty rectangle contains no point, so a hidden block cannot catch a click.
                aircraft.DataBlockBoundingBox = Rectangle.Empty;
                continue;
            }

            // The leader runs from the aircraft's screen point, shifted by its DataBlockOffset.
            var end = new Point(aircraft.ScreenLocation.X + aircraft.DataBlockOffset.X,
                aircraft.ScreenLocation.Y + aircraft.DataBlockOffset.Y);
            engine.RenderLine(aircraft.ScreenLocation, end, Z_COORD, DisplaySettings.DataBlockColor);
            var block = new TextBlock(text.Select((l, i) =>
                new TextFragment(l, DisplaySettings.DataBlockColor, addNewLineToEnd: i < text.Length - 1)).ToList());
            var size = engine.MeasureText(block, FontType.TowerCab, DisplaySettings.DataBlockFontSize);
            // The block hangs left of its leader end when the leader points left.
            var location = new Point(aircraft.DataBlockOffset.X < 0 ? end.X - size.Width : end.X, end.Y - size.Height / 2);
            // The block is centred vertically on the leader end. For example, a 30-pixel-high
            // block with its end at Y 200 starts at Y 185.
            engine.RenderText(block, location, Z_COORD, FontType.TowerCab, DisplaySettings.DataBlockFontSize);
            // Storing the drawn box lets a click on the block select the aircraft.
            aircraft.DataBlockBoundingBox = new Rectangle(location, size);
        }
    }

    /// <summary>
    /// The callsign line as the settings choose, then type and altitude in hundreds of feet.
    /// </summary>
    public static string[] GetDataBlockText(TowerCabAircraft aircraft, TowerCabDisplaySettings settings)
    {
        // Any other CallsignDisplay value gives an empty callsign, and the callsign line is then
        // left out.
        var callsign = settings.CallsignDisplay switch
        {
            CallsignDisplay.Full => aircraft.AircraftId,
            CallsignDisplay.AirlineCode => aircraft.AirlineCode,
            _ => ""
        };
        var lines = new List<string>();
        if (callsign.Length > 0)
        {
            lines.Add(callsign);
        }

        if (settings.ShowTypeCodeAndAltitude)
        {
            // Altitude is divided by 100, rounded and padded to three digits. For example, 4,560
            // ft gives 45.6, rounds to 46 and prints "046".
            lines.Add($"{aircraft.TypeCode} {(int)Math.Round(aircraft.AltitudeTrue / 100):D3}");
        }

        return [.. lines];
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // Returning false leaves the event unclaimed for other sinks.
        if (e.Button != MouseButton.Left)
        {
            return false;
        }

        // The first visible aircraft matches when its data block contains the point, or when the
        // point lies within a 21 by 21 pixel square centred on its symbol; && binds tighter than
        // ||.
        var aircraft = VisibleAircraft.FirstOrDefault(a => a.DataBlockBoundingBox.Contains(e.Location)
            || Math.Abs(a.ScreenLocation.X - e.Location.X) <= HIT_RADIUS && Math.Abs(a.ScreenLocation.Y - e.Location.Y) <= HIT_RADIUS);
        if (aircraft == null)
        {
            return false;
        }

        // The slew task is not awaited, so the click is claimed straight away.
        _ = mInputManager.HandleAircraftSlewed(aircraft);
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        // This guard stops a second Dispose from deconstructing the polygons again.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            foreach (var icon in mIcons.Values)
            {
                mDisplayContext.Engine.Deconstruct(icon);
            }
        }

        base.Dispose(disposing);
    }
}
