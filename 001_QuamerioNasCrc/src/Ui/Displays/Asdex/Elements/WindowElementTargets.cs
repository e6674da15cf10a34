/*
 * Draws every surface target of the ASDE-X window as a square, optionally with history dots and a
 * speed vector, and draws the data block of a track correlated with the target. The display
 * decisions combine three layers per window: a per-track override stored on the track, the traits
 * of the data block area the track lies in, and the window settings or current pref set. Mouse
 * clicks pick the nearest target within a small pixel radius and pass it to the input manager as a
 * slew.
 */
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.SafetyLogic;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.IInputManager;
using LeaderDirection = Quamerio.Nas.Common.LeaderDirection;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// Draws the surface targets with their history, vector lines and the data blocks of their tracks,
/// and slews the target under the cursor.
/// </summary>
public class WindowElementTargets : WindowElement, IDisplayElement, IInputSink
{
    /// <summary>
    /// Sizes are in feet on the ground, so squares scale with zoom; MAX_PICK_PIXELS is in screen
    /// pixels.
    /// </summary>
    private const int TARGET_SIZE_FEET = 120;
    private const int HISTORY_SIZE_FEET = 40;
    private const int MAX_PICK_PIXELS = 12;
    private const int LINE_SPACING = 2;

    private static readonly Color sColorTarget = Color.White;
    private static readonly Color sColorHistory = Color.FromArgb(120, 160, 200);
    private static readonly Color sColorDataBlock = Color.White;
    private static readonly Color sColorAlert = Color.Red;

    private readonly IAsdexTargetRepository mTargetRepository;
    private readonly IAsdexTrackRepository mTrackRepository;
    private readonly IAsdexAlertRepository mAlertRepository;
    private readonly IInputManager mInputManager;
    /// <summary>
    /// Everything here is drawn at this depth plus small offsets: targets and vectors at +0.1 over
    /// history, leaders and text at +0.2 on top.
    /// </summary>
    private readonly double mZCoord = -5d;

    public WindowElementTargets(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexWindowManager windowManager,
        IAsdexTargetRepository targetRepository, IAsdexTrackRepository trackRepository, IAsdexAlertRepository alertRepository,
        IInputManager inputManager)
        : base(displayContext, window, windowManager)
    {
        mTargetRepository = targetRepository;
        mTrackRepository = trackRepository;
        mAlertRepository = alertRepository;
        mInputManager = inputManager;
        // Priority given to the input manager when ordering sinks for mouse input.
        InputPriority = 5;
    }

    public int InputPriority { get; }

    public void Render()
    {
        foreach (var target in mTargetRepository.GetAll())
        {
            // An aircraft in alert turns its target, vector and data block red.
            var inAlert = mAlertRepository.AircraftIsInAlert(target.AircraftId);
            var color = RenderUtils.ApplyColorBrightness(inAlert ? sColorAlert : sColorTarget, WindowSettings.TrackBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

            if (WindowSettings.ShowHistory)
            {
                var historyColor = RenderUtils.ApplyColorBrightness(sColorHistory, WindowSettings.TrackBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
                // HistoryLength caps how many stored history points are drawn; with fewer points
                // all are drawn.
                foreach (var point in target.HistoryLocations.Take(WindowSettings.HistoryLength))
                {
                    Engine.RenderQuad(point, new SizeF(HISTORY_SIZE_FEET, HISTORY_SIZE_FEET), mZCoord, historyColor);
                }
            }

            Engine.RenderQuad(target.Location, new SizeF(TARGET_SIZE_FEET, TARGET_SIZE_FEET), mZCoord + 0.1, color);

            // The vector shows where the target will be after VectorLength seconds at its ground speed.
            if (WindowSettings.ShowVectorLine && target.TrueGroundTrack.HasValue)
            {
                // Ground speed in knots times seconds divided by 3600 gives nautical miles, e.g.
                // 20 kt with a 30 s vector: 20 × 30 / 3600 ≈ 0.167 nm, then converted to degrees.
                var distance = GeoCalc.NauticalMilesToDegrees(target.GroundSpeed * CurrentPrefSet.VectorLength / 3600d);
                // The longitude scale factor corrects the east-west offset for the airport's
                // latitude.
                var end = target.Location.AddVector(distance, target.TrueGroundTrack.Value, mDisplayContext.LongitudeScaleFactor);
                Engine.RenderLine(target.Location, end, mZCoord + 0.1, color);
            }

            // Only a track correlated with this target's aircraft id gets a data block;
            // uncorrelated targets show no text.
            var track = mTrackRepository.GetByCorrelatedAircraftId(target.AircraftId);
            if (track != null && DataBlockIsShown(track))
            {
                DrawDataBlock(track, target.Location, inAlert);
            }
        }
    }

    /// <summary>
    /// An explicit per-window choice wins; otherwise the window toggle and the area traits decide.
    /// </summary>
    private bool DataBlockIsShown(AsdexTrack track)
    {
        // A per-track override for this window, set or cleared through HasDataBlock.
        var show = track.GetShowDataBlock(mWindow.Id);
        if (show.HasValue)
        {
            return show.Value;
        }

        // Without an override, blocks show when the window toggle is on and the track's area
        // doesn't turn them off; a track in no area uses the toggle alone.
        return WindowSettings.ShowDataBlocks && track.GetDbTraits(mWindow.Id)?.DataBlocksOff != true;
    }

    private void DrawDataBlock(AsdexTrack track, GeoPoint location, bool inAlert)
    {
        var traits = track.GetDbTraits(mWindow.Id);
        // Area traits, when the track lies in an area, replace the window's own data block
        // settings.
        var full = traits?.FullDataBlocks ?? WindowSettings.FullDataBlocks;
        var charSize = traits?.DataBlocksCharSize ?? WindowSettings.DataBlockCharSize;
        var brightness = traits?.DataBlocksBrightness ?? WindowSettings.DataBlocksBrightness;
        var color = RenderUtils.ApplyColorBrightness(inAlert ? sColorAlert : sColorDataBlock, brightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

        // A null ShowBeaconCodeUntil compares as false, so the code is hidden unless a readout
        // time is still in the future.
        var showBeacon = track.ShowBeaconCodeUntil > DateTime.UtcNow;
        // The 0000 format pads the code to four digits, e.g. 42 becomes 0042.
        var line1 = showBeacon && track.BeaconCode.HasValue ? $"{track.Callsign} {track.BeaconCode:0000}" : track.Callsign;
        var fields = new List<string?>();
        if (full)
        {
            if (traits?.ShowAircraftType ?? CurrentPrefSet.ShowAircraftTypeInDb) fields.Add(track.AircraftType);
            if (traits?.ShowAircraftCategory ?? CurrentPrefSet.ShowAircraftCategoryInDb) fields.Add(track.Category);
            // Altitude shows in hundreds of feet, truncated and padded, e.g. 3450 ft gives 034.
            if (traits?.ShowAltitude ?? CurrentPrefSet.ShowAltitudeInDb) fields.Add(track.AltitudeTrue.HasValue ? ((int)track.AltitudeTrue.Value / 100).ToString("000") : null);
            if (traits?.ShowVelocity ?? CurrentPrefSet.ShowVelocityInDb) fields.Add(track.GroundSpeed.ToString());
            if (traits?.ShowFix ?? CurrentPrefSet.ShowFixInDb) fields.Add(track.Fix);
            if (traits?.ShowScratchpads ?? CurrentPrefSet.ShowScratchpadsInDb)
            {
                fields.Add(track.Scratchpad1);
                fields.Add(track.Scratchpad2);
            }
        }

        var line2 = string.Join(" ", fields.Where(f => !string.IsNullOrWhiteSpace(f)));
        var fragments = new List<TextFragment> { new(line1, color, default, default, false, true) };
        if (line2.Length > 0)
        {
            fragments.Add(new TextFragment(line2, color, default, default, false, false));
        }

        // The per-track leader direction wins over area traits, which win over the window setting.
        var direction = track.GetLeaderDirection(mWindow.Id) ?? traits?.LeaderDirection ?? WindowSettings.LeaderDirection;
        var leaderLength = (traits?.LeaderLength ?? WindowSettings.LeaderLength) * 15;
        var start = Engine.GeoPointToPoint(location);
        // Default points like NE; N, or any value not listed, points to 360.
        var heading = direction switch
        {
            LeaderDirection.NE or LeaderDirection.Default => 45,
            LeaderDirection.E => 90,
            LeaderDirection.SE => 135,
            LeaderDirection.S => 180,
            LeaderDirection.SW => 225,
            LeaderDirection.W => 270,
            LeaderDirection.NW => 315,
            _ => 360
        };
        // A zero length still offsets the end point by 10, so the text sits beside the target even
        // though no leader line is drawn.
        NavCalc.GetDeltas(leaderLength == 0 ? 10 : leaderLength, heading, out var dx, out var dy);
        // dy is subtracted from Y, so a positive dy moves the end point up the screen.
        var end = new Point(start.X + (int)dx, start.Y - (int)dy);
        if (leaderLength > 0)
        {
            Engine.RenderLine(start, end, mZCoord + 0.2, color);
        }

        var height = Engine.GetCharSize(FontType.Asdex, charSize).Height;
        // The wider of the two lines sets the block width used for left-side placement.
        var width = Engine.MeasureText(line1.Length >= line2.Length ? line1 : line2, FontType.Asdex, charSize).Width;
        var leftSide = direction is LeaderDirection.SW or LeaderDirection.W or LeaderDirection.NW;
        // Blocks on westward leaders end 2 pixels left of the leader's end, others start 2 pixels
        // right of it; both are centred vertically on the end point.
        var textLocation = new Point(leftSide ? end.X - 2 - width : end.X + 2, end.Y - height / 2);
        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), textLocation, mZCoord + 0.2, FontType.Asdex, charSize);
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // Other buttons pass on to lower-priority sinks.
        if (e.Button is not (MouseButton.Left or MouseButton.Right))
        {
            return false;
        }

        // The nearest target within MAX_PICK_PIXELS wins; on equal distances the stable sort keeps
        // repository order.
        var target = mTargetRepository.GetAll()
            .Select(t => (Target: t, Distance: Distance(Engine.GeoPointToPoint(t.Location), e.Location)))
            .Where(t => t.Distance <= MAX_PICK_PIXELS)
            .OrderBy(t => t.Distance)
            .Select(t => t.Target)
            .FirstOrDefault();
        if (target == null)
        {
            return false;
        }

        // The target itself is slewed: the input manager finds its correlated track where a command needs one.
        _ = mInputManager.HandleIconSlew(target, false, e.Button == MouseButton.Right);
        // Returning true marks the click as handled.
        return true;
    }

    /// <summary>
    /// Plain Euclidean distance in screen pixels.
    /// </summary>
    private static double Distance(Point a, Point b) => Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2));
}
