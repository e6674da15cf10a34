/*
 * Draws one named waypoint on the STARS scope: a symbol at the waypoint's geographic position with
 * its id written beside it. Color and text size come from the current preference set on every
 * Render call, so a change in prefs shows on the next frame without rebuilding the marker.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.ScopeMarkers;

public class ScopeMarkerWaypoint : IScopeMarker
{
    private readonly string mId;
    private readonly GeoPoint mLocation;
    private readonly SymbolStyle mSymbolStyle;

    private readonly StarsDisplayContext mDisplayContext;

    public ScopeMarkerWaypoint(string id, GeoPoint location, SymbolStyle symbolStyle, StarsDisplayContext displayContext)
    {
        mId = id;
        mLocation = location;
        mSymbolStyle = symbolStyle;
        mDisplayContext = displayContext;
    }

    /// <summary>
    /// Read through the display context each time rather than cached, so a switch to another
    /// preference set takes effect immediately.
    /// </summary>
    private PrefSets.PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    private DisplayEngine Engine => mDisplayContext.Engine;

    public void Render(double z)
    {
        // The symbol and the label share this one color, the list-text color scaled by the list
        // brightness.
        var color = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListText, CurrentPrefSet.BrightnessLst);

        var location = Engine.GeoPointToPoint(mLocation);

        Engine.RenderSymbol((int)mSymbolStyle, location, z, FontType.Stars, color);

        var textLocation = location;
        // The label is moved 7 units along x and by half the tool character height against y,
        // which lines it up beside the symbol rather than on it.
        var offset = Engine.GetCharSize(FontType.Stars, CurrentPrefSet.CharSizeTools).Height / 2;
        textLocation.Offset(7, -offset);

        Engine.RenderText(mId, color, textLocation, z, FontType.Stars, CurrentPrefSet.CharSizeTools);
    }
}
