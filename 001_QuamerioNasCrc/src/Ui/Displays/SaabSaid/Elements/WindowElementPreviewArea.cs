/*
 * Draws the preview area. The first line is the system response, followed by one line per command
 * line, all at lists brightness. For the cursor location command, the last two lines get the
 * cursor's offset and distance from the tower, measured in the display's rotated frame. A
 * one-character underline marks the command's cursor position, and the base class then adds the
 * reposition outline.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class WindowElementPreviewArea : WindowElementListBase
{
    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);

    /// <summary>
    /// Pixel gap between lines; it is used both for the text block and in the cursor's vertical
    /// position.
    /// </summary>
    private const int LINE_SPACING = 3;

    public WindowElementPreviewArea(SaabSaidDisplayContext displayContext, SaabSaidWindow window,
        IInputManager inputManager, ISaabSaidWindowManager windowManager) : base(displayContext,
        window, inputManager, windowManager)
    {
        mInputManager = inputManager;
    }

    public override void Render()
    {
        var color = RenderUtils.ApplyColorBrightness(sColorText, CurrentPrefSet.ListsBrightness);
        var location = CurrentPrefSet.PreviewAreaLocation.GetLocation(mWindowManager.DisplaySize);

        // The system response is always the first line, so the list is never empty.
        List<TextFragment> fragments = [new(mInputManager.SystemResponse, color, addNewLineToEnd: true)];

        // offset is 1, which shifts the command's cursor line down past the system response line.
        var offset = fragments.Count;

        // we will hardcode the otp & etd here. it's a bit easier to do that than through the command class
        var commandLines = mInputManager.Command.ToLineStrings(true);
        string? offsetString = null, distanceString = null;
        if (mInputManager.Command.Type == SaabSaidCommandType.CursorLocation)
        {
            var towerLocation = mDisplayContext.Configuration.TowerLocation;

            var cursor = Engine.PointToClient(GCursor.Position);
            var cursorGeoPoint = Engine.PointToGeoPoint(cursor);
            // Distance from the tower to the cursor, converted from degrees to feet.
            var distance = GeoCalc.DegreesToFeet(
                mDisplayContext.Configuration.TowerLocation.DistanceTo(cursorGeoPoint,
                    mDisplayContext.LongitudeScaleFactor));
            var cursorTrueOffsetFromTower = GeoCalc.DegreesToRadians(
                towerLocation.BearingTo(cursorGeoPoint, mDisplayContext.LongitudeScaleFactor));
            var displayOffset = GeoCalc.DegreesToRadians(WindowSettings.Rotation);
            // Splits the distance into components relative to the display's rotation: sine gives
            // the lateral part and cosine the forward part. For example, a bearing of 90 degrees
            // at rotation 0 and 1000 feet gives offset 1000 and distance 0; at rotation 90 the
            // same point gives 0 and 1000.
            offsetString = $"{(int)Math.Round(Math.Sin(cursorTrueOffsetFromTower - displayOffset) * distance)}";
            distanceString = $"{(int)Math.Round(Math.Cos(cursorTrueOffsetFromTower - displayOffset) * distance)}";
        }

        for (var i = 0; i < commandLines.Count; i++)
        {
            var toAdd = commandLines[i];
            // The offset goes on the second-to-last line and the distance on the last line. With
            // only one command line, Count - 2 is -1, so the offset is not shown.
            if (offsetString != null && i == commandLines.Count - 2)
            {
                toAdd += offsetString;
            }

            if (distanceString != null && i == commandLines.Count - 1)
            {
                toAdd += distanceString;
            }

            fragments.Add(new(toAdd, color, addNewLineToEnd: true));
        }

        var block = new TextBlock(fragments, LINE_SPACING);

        if (fragments.Count != 0)
        {
            Engine.RenderText(block, location, mZCoord + 0.1, FontType.SaabSaid,
                CurrentPrefSet.PreviewAreaCharSize);
        }

        // the goofy little cursor at the end
        if (mInputManager.Command.ShowCursor)
        {
            var charSize = Engine.GetCharSize(FontType.SaabSaid, CurrentPrefSet.PreviewAreaCharSize);
            var spacing = Engine.GetFontSpacing(FontType.SaabSaid, CurrentPrefSet.PreviewAreaCharSize);
            // X is the char width times the column plus one spacing gap per earlier column. For
            // example, width 10, spacing 2 and column 3 give 30 + 4 = 34. Y moves down one line
            // height plus LINE_SPACING per line.
            var cursorBegin = new Point(location.X + (charSize.Width * mInputManager.Command.CursorColumn +
                                                       (spacing *
                                                        (mInputManager.Command.CursorColumn - 1))),
                location.Y + (charSize.Height + LINE_SPACING) *
                (mInputManager.Command.CursorLine + offset));

            var cursorEnd = new Point(cursorBegin.X + charSize.Width,
                cursorBegin.Y);

            // The underline is one character wide and one pixel thick, drawn at the element's base
            // depth.
            Engine.RenderLine(cursorBegin, cursorEnd, mZCoord, color, 1);
        }

        // Called last, so the reposition outline is drawn after the text.
        base.Render();
    }
}
