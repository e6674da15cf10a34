/*
 * Draws the ASDEX preview area, the text block where typed commands and their system response
 * appear, with status lines above it for the runway configuration, the towers in view and any
 * alert inhibits. Render picks one of two layouts from the input manager's current command type.
 * One is a bare list of runway assignments per tower position. The other is the full
 * status-plus-command block, where it can also compute the cursor's offset from the tower for a
 * cursor-location command. That block can also underline the command's cursor column, which
 * depends on counting how many status lines sit above the command text.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

using System.Drawing;

using Quamerio.Nas.Common;

using Crc.Weather;

using Data.Facilities;

using Events;

using Input;

using Input.Commands;

using Render.Engine.Renderable.Text;
using Render.Engine.Utils;

using SafetyLogic;

using Targets;

using Windows;

public class WindowElementPreviewArea : WindowElementListBase
{
    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);
    /// <summary>
    /// Expression-bodied, so each access reads the display context's current configuration.
    /// </summary>
    private List<AsdexPosition> Positions => mDisplayContext.Configuration.Positions;
    /// <summary>
    /// Serves both as the pixel gap passed to TextBlock between lines and as the starting count of
    /// the three fixed status lines above the command text.
    /// </summary>
    private const int LINE_SPACING = 3;
    private readonly IAsdexSafetyLogicConfigurationRepository mSafetyLogicConfigurationRepository;
    private readonly IAsdexTargetRepository mTargetRepository;
    public WindowElementPreviewArea(AsdexDisplayContext displayContext, AsdexWindow window, IInputManager inputManager, IAsdexWindowManager windowManager, IAsdexSafetyLogicConfigurationRepository safetyLogicConfigurationRepository, IAsdexTargetRepository targetRepository) : base(displayContext, window, inputManager, windowManager)
    {
        mInputManager = inputManager;
        mSafetyLogicConfigurationRepository = safetyLogicConfigurationRepository;
        mTargetRepository = targetRepository;
    }

    public override void Render()
    {
        var textColor = RenderUtils.ApplyColorBrightness(sColorText, CurrentPrefSet.ListsBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        var rect = CurrentPrefSet.PreviewAreaLocation.GetLocation(mWindowManager.DisplaySize);

        // In runway-assignment mode only the assignment lines are drawn; the early return means
        // nothing below, including base.Render, runs in this mode.
        if (mInputManager.Command.Type == AsdexCommandType.TowerRunwayAssignments)
        {
            List<TextFragment> lineFragments = [];
            // A position is listed if it is the configuration's default position or one of the
            // display's active positions; a position named N with runways A and B yields the line
            // "N:A,B".
            foreach (var position in Positions.Where(p => p.Id == mDisplayContext.Configuration.DefaultPositionId || DisplaySettings.ActivePositionIds.Contains(p.Id)))
            {
                lineFragments.Add(new TextFragment($"{position.Name}:{string.Join(",", position.RunwayIds)}", textColor, addNewLineToEnd: true));
            }

            Engine.RenderText(new TextBlock(lineFragments), rect, mZCoord + 0.1, FontType.Asdex, CurrentPrefSet.PreviewAreaCharSize);
            return;
        }

        List<string> towerList = Positions.Where(p => p.Id == mDisplayContext.Configuration.DefaultPositionId || DisplaySettings.ActivePositionIds.Contains(p.Id)).Select(p => p.Name).ToList();
        List<TextFragment> topLines =
        [
            new($"RWY CFG: {mSafetyLogicConfigurationRepository.GetRunwayConfiguration().Name}", textColor, addNewLineToEnd: true),
            new($"TWR CFG:{string.Join(",", towerList)}", textColor, addNewLineToEnd: true),
            new(mInputManager.SystemResponse, textColor, addNewLineToEnd: true)
        ];

        // Starts at 3 for the three fixed lines above; each optional line added below bumps it so
        // the cursor underline lands on the command text and not on a status line.
        var startingLine = LINE_SPACING;
        if (mSafetyLogicConfigurationRepository.GetAllInhibitedArrivalAlertPositionIds().Any())
        {
            startingLine++;
            var arrAlertsOffPositions = Positions.Where(p => mSafetyLogicConfigurationRepository.GetAllInhibitedArrivalAlertPositionIds().Contains(p.Id)).Select(p => p.Name).ToList();
            topLines.Add(new("ARR ALERTS OFF:" + string.Join(",", arrAlertsOffPositions), textColor, addNewLineToEnd: true));
        }
        if (mTargetRepository.GetAll().Any(t => t.AlertsInhibited))
        {
            startingLine++;
            topLines.Add(new TextFragment("TRK ALERT INHIB", textColor, addNewLineToEnd: true));
        }

        var strings = mInputManager.Command.ToLineStrings(true);
        string? calculatedX = null, calculatedZ = null;
        if (mInputManager.Command.Type == AsdexCommandType.CursorLocation)
        {
            // Get the cursor's location in the display
            var towerLocation = mDisplayContext.Configuration.TowerLocation;
            var displayCoordinate = Engine.PointToClient(GCursor.Position);
            var cursorLocation = Engine.PointToGeoPoint(displayCoordinate);

            // The value held in direction is the tower-to-cursor distance, converted from degrees
            // to feet.
            var direction = GeoCalc.DegreesToFeet(mDisplayContext.Configuration.TowerLocation.DistanceTo(cursorLocation, mDisplayContext.LongitudeScaleFactor));

            var bearing = GeoCalc.DegreesToRadians(towerLocation.BearingTo(cursorLocation, mDisplayContext.LongitudeScaleFactor));
            // Subtracting the window rotation puts the bearing in screen orientation; X is the
            // sideways and Z the forward component, e.g. a cursor 1000 ft due east (bearing 90)
            // with no rotation gives X 1000 and Z 0.
            var displayRotation = GeoCalc.DegreesToRadians(WindowSettings.Rotation);
            calculatedX = $"{(int)Math.Round(Math.Sin(bearing - displayRotation) * direction)}";
            calculatedZ = $"{(int)Math.Round(Math.Cos(bearing - displayRotation) * direction)}";
        }

        for (var i = 0; i < strings.Count; i++)
        {
            var line = strings[i];
            // X is appended to the second-to-last command line and Z to the last; with a single
            // line only Z is appended, and with no lines neither appears.
            if (calculatedX != null && i == strings.Count - 2)
            {
                line += calculatedX;
            }
            if (calculatedZ != null && i == strings.Count - 1)
            {
                line += calculatedZ;
            }
            topLines.Add(new(line, textColor, addNewLineToEnd: true));
        }

        if (topLines.Count > 0)
        {
            // Draw the preview area text on the screen
            Engine.RenderText(new TextBlock(topLines, LINE_SPACING), rect, mZCoord + 0.1, FontType.Asdex, CurrentPrefSet.PreviewAreaCharSize);
        }

        // Visualize where the cursor is
        if (mInputManager.Command.ShowCursor)
        {
            var fontSize = Engine.GetCharSize(FontType.Asdex, CurrentPrefSet.PreviewAreaCharSize);
            var padding = Engine.GetFontSpacing(FontType.Asdex, CurrentPrefSet.PreviewAreaCharSize);
            // Each preceding character adds its width plus one spacing per gap, e.g. column 2 with
            // 8-pixel characters and 1-pixel spacing starts 17 pixels in; rows advance by
            // character height plus LINE_SPACING, offset by startingLine.
            var startingPoint = new Point(
                x: rect.X + ((fontSize.Width * mInputManager.Command.CursorColumn) + (padding * (mInputManager.Command.CursorColumn - 1))),
                y: rect.Y + ((fontSize.Height + LINE_SPACING) * (mInputManager.Command.CursorLine + startingLine))
            );
            // A horizontal segment one character wide and one pixel thick at the computed row.
            Point endPoint = new(startingPoint.X + fontSize.Width, startingPoint.Y);
            Engine.RenderLine(
                startingPoint,
                endPoint,
                mZCoord,
                textColor,
                1
            );
        }

        base.Render();
    }
}
