/*
 * Draws the temporary areas and texts of one display window and lets the user create, select, hide
 * and delete them with the mouse. BuildAreas keeps two maps of filled engine polygons, one for
 * closed and one for restricted areas, in step with the temp-data repository. Render redraws
 * everything each frame: area outlines, those polygons, the line being drawn for a new area, and
 * each text with its anchor, leader and data block. Mouse handlers add vertices to mNewArea,
 * toggle highlights, and run hide or delete on highlighted items when the middle button is
 * clicked. Event-bus handlers reset that state when the command changes, apply data-block traits,
 * and set a flag that makes the next Render rebuild the polygons. Initialize must run before
 * Render, because it builds mTextAnchor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Threading.Tasks;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.TempData;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public class WindowElementTempData : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    /// <summary>
    /// Small offsets from a text's location that form the anchor mark. The last point repeats the
    /// first so the strip closes. Initialize turns the list into a single line strip, and
    /// DrawTextAnchor places it at each text.
    /// </summary>
    private static readonly List<GeoPoint> TEXT_ANCHOR_POINTS =
    [
        new(0.0000990, 0.0000045),
        new(0.0000225, 0.0000315),
        new(0.0000225, 0.0001125),
        new(-0.0000270, 0.0000495),
        new(-0.0001035, 0.0000720),
        new(-0.0000585, 0.0000045),
        new(-0.0001035, -0.0000630),
        new(-0.0000270, -0.0000405),
        new(0.0000225, -0.0001035),
        new(0.0000225, -0.0000225),
        new(0.0000990, 0.0000045)
    ];

    /// <summary>
    /// Pixel gap between the two lines of a text block. DrawText also adds it to the line height
    /// when it shifts text placed left of the leader.
    /// </summary>
    private const int LINE_SPACING = 2;
    /// <summary>
    /// Converted to degrees with GeoCalc.FeetToDegrees. Cursor hover uses a strict less-than test
    /// against it, while GetClickedText accepts a distance exactly equal to it.
    /// </summary>
    private const int MAX_HOVER_RANGE_FEET = 150;

    private static readonly Color sColorHighlight = Color.Blue;
    private static readonly Color sColorText = Color.White;
    private static readonly Color sColorClosedArea = Color.Red;
    private static readonly Color sColorRestrictedArea = Color.Yellow;
    private static readonly Color sColorDraw = Color.White;

    private readonly IInputManager mInputManager;
    private readonly INetworkClient mNetworkClient;
    private readonly IAsdexTempDataRepository mTempDataRepository;
    private readonly IAsdexTempDataPresetRepository mTempDataPresetRepository;
    private readonly IAsdexUndoManager mUndoManager;
    private readonly double mZCoord;
    /// <summary>
    /// Both maps are keyed by area id and hold engine polygons. Every entry must go through
    /// Engine.Deconstruct when it is removed, both in BuildAreas and in Dispose.
    /// </summary>
    private readonly Dictionary<string, Polygon> mClosedAreas = [];
    private readonly Dictionary<string, Polygon> mRestrictedAreas = [];
    
    /// <summary>
    /// Stays null until Initialize runs.
    /// </summary>
    private LineStrip mTextAnchor;
    /// <summary>
    /// Replaced by a fresh TempArea each time a define-area command starts, so unfinished vertices
    /// from an earlier attempt are dropped.
    /// </summary>
    private TempArea mNewArea;
    /// <summary>
    /// Last mouse position seen while drawing. Render appends it to the vertex list to draw the
    /// segment that follows the cursor.
    /// </summary>
    private GeoPoint mMouseCoords = GeoPoint.Zero;
    
    /// <summary>
    /// Set by RefreshTempDataRequested and cleared by the next Render, so polygons are rebuilt on
    /// the render path and not inside the event handler.
    /// </summary>
    private bool NeedBuildAreas;
    
    private bool DrawingNewArea =>
        mInputManager.Command.Type == AsdexCommandType.DefineRestrictedArea ||
        mInputManager.Command.Type == AsdexCommandType.DefineClosedArea;

    private bool SelectingData => mInputManager.Command.Type.SelectsTempData();

    private List<GeoPoint> NewAreaPoints => mNewArea.Area.Points;
    
    /// <summary>
    /// Fixed offsets above the base layer keep the layers in a set order. With the base of -7 they
    /// come to -7 for restricted areas, -6.9 for closed areas, -6.8 for text and -6.7 for the
    /// new-area strip.
    /// </summary>
    private double RestrictedAreaZCoord => mZCoord;
    private double ClosedAreaZCoord => mZCoord + 0.1d;
    private double TextZCoord => mZCoord + 0.2d;
    private double DrawingZCoord => mZCoord + 0.3d;
    
    public int InputPriority { get; }

    public int CursorPriority { get; }
    
    public WindowElementTempData(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexWindowManager windowManager, IInputManager inputManager, INetworkClient networkClient, IAsdexTempDataRepository tempDataRepository, IAsdexTempDataPresetRepository tempDataPresetRepository, IAsdexUndoManager undoManager) : base(displayContext, window, windowManager)
    {
        mInputManager = inputManager;
        mNetworkClient = networkClient;
        mTempDataRepository = tempDataRepository;
        mUndoManager = undoManager;
        mZCoord = -7d;
        InputPriority = 7;
        CursorPriority = 7;

        // Registration is scoped to this display's settings. Dispose unregisters it again.
        EventBus.Register(this, DisplaySettings.EventScope);
        mTempDataPresetRepository = tempDataPresetRepository;
    }

    public void HandleEvent(RefreshTempDataRequested _)
    {
        NeedBuildAreas = true;
    }

    /// <summary>
    /// Events for other windows are ignored. Every text whose location lies inside the edited area
    /// gets that area's traits for this window. For a new area, the per-window leader direction is
    /// cleared, so DrawText falls through to the traits' leader direction.
    /// </summary>
    public void HandleEvent(DbTraitAreaEdited e)
    {
        if (mWindow.Id != e.WindowId)
        {
            return;
        }

        foreach (var text in mTempDataRepository.GetAllText().Where(t => e.DataBlockArea.Area.Contains(t.Location)))
        {
            if (e.NewArea)
            {
                text.SetLeaderDirection(mWindow.Id, null);
            }

            text.SetDbTraits(mWindow.Id, e.DataBlockArea.Traits);
        }
    }

    /// <summary>
    /// Removes the per-window traits from every text that lies inside any of the deleted areas.
    /// </summary>
    public void HandleEvent(DbAreasDeleted e)
    {
        foreach (var area in e.Areas)
        {
            foreach (var text in mTempDataRepository.GetAllText().Where(t => area.Contains(t.Location)))
            {
                text.SetDbTraits(mWindow.Id, null);
            }
        }
    }

    /// <summary>
    /// The first switch handles entering a define-area command: it creates an empty area of the
    /// matching type and returns. The second switch reacts to the command being left: it requests a
    /// redraw so the drawing strip disappears, clears highlights left by selection commands, or
    /// keeps them for the preset-text step.
    /// </summary>
    public void HandleEvent(AsdexCommandChanged e)
    {
        switch (e.NewCommand.Type)
        {
            case AsdexCommandType.DefineClosedArea:
                mNewArea = new TempArea(TempDataType.ClosedArea);
                return;
            case AsdexCommandType.DefineRestrictedArea:
                mNewArea = new TempArea(TempDataType.RestrictedArea);
                return;
        }

        switch (e.OldCommand.Type)
        {
            case AsdexCommandType.DefineClosedArea:
            case AsdexCommandType.DefineRestrictedArea:
                if (e.NewCommand.Type == AsdexCommandType.TempData)
                {
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                }

                break;

            case AsdexCommandType.SaveTempDataPresetText:
            case AsdexCommandType.HideTempData:
            case AsdexCommandType.DeleteGlobalTempData:

                // ToList is needed because ForEach is a List method, and the snapshot is also what
                // gets iterated.
                mTempDataRepository.GetAll().ToList().ForEach(d => d.IsHighlighted = false);
                break;

            case AsdexCommandType.DeleteTempDataPreset:
            case AsdexCommandType.ConfirmDeleteTempDataPreset:
            case AsdexCommandType.DefineTempText:
            case AsdexCommandType.DefineTempTextLocation:
                break;

            case AsdexCommandType.SaveTempDataPreset:
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Captured), DisplaySettings.EventScope);
                
                // When opening the preset text definition command, we want to keep the selected data to be shown
                if (e.NewCommand.Type != AsdexCommandType.SaveTempDataPresetText)
                {
                    mTempDataRepository.GetAll().ToList().ForEach(d => d.IsHighlighted = false);
                }

                break;
        }
    }

    /// <summary>
    /// Builds the area polygons and the shared anchor strip that Render and Dispose rely on.
    /// </summary>
    public Task Initialize()
    {
        BuildAreas();
        mTextAnchor = Engine.ConstructLineStrip(TEXT_ANCHOR_POINTS, TextZCoord, 1);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Reconciles the polygon maps with the repository. For example, if the repository holds closed
    /// A and restricted B and mClosedAreas holds A and C, then C is deconstructed and removed and a
    /// polygon is built for B. An area whose id already has a polygon is not rebuilt, even if its
    /// points have changed.
    /// </summary>
    public void BuildAreas()
    {
        // Remove any area that is not in the data anymore
        foreach (var areaId in mClosedAreas.Keys.Where(k => mTempDataRepository.GetAllAreas().All(a => a.Id != k)))
        {
            Engine.Deconstruct(mClosedAreas[areaId]);
            mClosedAreas.Remove(areaId);
        }

        foreach (var areaId in mRestrictedAreas.Keys.Where(k => mTempDataRepository.GetAllAreas().All(a => a.Id != k)))
        {
            Engine.Deconstruct(mRestrictedAreas[areaId]);
            mRestrictedAreas.Remove(areaId);
        }
        
        foreach (var area in mTempDataRepository.GetAllAreas().Where(a => a.Type == TempDataType.ClosedArea && !mClosedAreas.ContainsKey(a.Id)))
        {
            BuildArea(area);
        }
        
        foreach (var area in mTempDataRepository.GetAllAreas().Where(a => a.Type == TempDataType.RestrictedArea && !mRestrictedAreas.ContainsKey(a.Id)))
        {
            BuildArea(area);
        }
    }

    /// <summary>
    /// Any type other than ClosedArea goes into the restricted map. BuildAreas only passes closed
    /// or restricted areas.
    /// </summary>
    private void BuildArea(TempArea area)
    {
        var element = Engine.ConstructPolygon(area.Area.Points, GetZCoord(area.Type), default);
        if (area.Type == TempDataType.ClosedArea)
        {
            mClosedAreas.Add(area.Id, element);
        }
        else
        {
            mRestrictedAreas.Add(area.Id, element);
        }
    }

    private double GetZCoord(TempDataType type) =>
        type switch
        {
            TempDataType.RestrictedArea => RestrictedAreaZCoord,
            TempDataType.ClosedArea => ClosedAreaZCoord,
            _ => mZCoord
        };

    /// <summary>
    /// Only records the cursor while an area is being drawn. It always returns false so other sinks
    /// still receive the move.
    /// </summary>
    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!DrawingNewArea)
        {
            return false;
        }
        
        mMouseCoords = Engine.PointToGeoPoint(e.Location);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        
        return false;
    }

    /// <summary>
    /// Returns true when this element claims the cursor. Text hover is checked for any active
    /// command that processes slews or selects data, and it uses the live cursor position. Area
    /// hover is checked only while selecting and uses the event location. The Select cursor is
    /// requested only when it is not already shown, which avoids repeated requests.
    /// </summary>
    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (mDisplayContext.SelectedIcon != null || !mWindow.IsActiveWindow)
        {
            return false;
        }
        
        if (mInputManager.Command.Type != AsdexCommandType.None && 
            (mInputManager.Command.ProcessOnTempDataSlew || SelectingData))
        {
            var mouseLocation = Engine.PointToGeoPoint(Engine.PointToClient(GCursor.Position));
            var maxHoverRange = GeoCalc.FeetToDegrees(MAX_HOVER_RANGE_FEET);
            if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository)
                .OfType<TempText>()
                .Any(t => t.Location.DistanceTo(mouseLocation, mDisplayContext.LongitudeScaleFactor) < maxHoverRange))
            {
                if (mWindowManager.CurrentCursorType != CursorType.Select)
                {
                    EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);
                }

                return true;
            }
        }

        if (!SelectingData)
        {
            return false;
        }
        
        if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository)
            .OfType<TempArea>()
            .Any(t => t.Area.Contains(Engine.PointToGeoPoint(e.Location))))
        {
            if (mWindowManager.CurrentCursorType != CursorType.Select)
            {
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);
            }

            return true;
        }

        return false;
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (!mWindow.IsActiveWindow)
        {
            return false;
        }
        
        if (DrawingNewArea)
        {
            var clickedPoint = Engine.PointToGeoPoint(e.Location);
            if (e.Button == Avalonia.Input.MouseButton.Left)
            {
                // Validate the newly clicked point would not overlap with existing lines
                for (var i = 0; i < NewAreaPoints.Count - 1; i++)
                {
                    GeoCalc.FindIntersection(NewAreaPoints[^1], clickedPoint, NewAreaPoints[i], NewAreaPoints[i + 1],
                        out _, out var intercepts, out var intersectionPoint, out _, out _);

                    // A crossing consumes the click without adding the point and shows no message.
                    if (intercepts && intersectionPoint != NewAreaPoints[^1])
                    {
                        // The new point we are trying to add would cross over an existing line.
                        return true;
                    }
                }

                NewAreaPoints.Add(clickedPoint);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }

            // A middle click finishes the polygon. So does a left click that brings the count to
            // 20, in which case closing is tried right away.
            if (e.Button == Avalonia.Input.MouseButton.Middle || NewAreaPoints.Count == 20)
            {
                // Clears every vertex but stays in the define command, so the user starts the
                // outline over.
                if (NewAreaPoints.Count < 3)
                {
                    NewAreaPoints.Clear();
                    mInputManager.ShowSystemResponse("BAD POLYGON,REDRAW POINT");

                    return true;
                }
                
                // Identify intercepts while drawing the area
                for (var i = 0; i < NewAreaPoints.Count - 1; i++)
                {
                    // We'll validate against the first point here too.
                    GeoCalc.FindIntersection(NewAreaPoints[^1], NewAreaPoints[0], NewAreaPoints[i], NewAreaPoints[i + 1],
                        out _, out var intercepts, out var intersectionPoint, out _, out _);

                    if (intercepts && intersectionPoint != NewAreaPoints[0] && intersectionPoint != NewAreaPoints[^1])
                    {
                        // Remove the previous point and try again
                        NewAreaPoints.RemoveRange(Math.Max(NewAreaPoints.Count - 2, 1), Math.Min(2, NewAreaPoints.Count-1));
                        return true;
                    }
                }
                
                // Repeats the first vertex so the stored ring is closed.
                NewAreaPoints.Add(NewAreaPoints[0]);
                
                // A read-only state returns to the previous command without storing the area.
                if (mInputManager.IsReadonly)
                {
                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                    mInputManager.ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
                        
                    return true;
                }
                
                // The area is added to the local repository before it is sent. If the hub call
                // throws, the local copy is deleted again so the two stay in step.
                mUndoManager.ClearStoredSetting();
                mTempDataRepository.AddTempData(mNewArea.ToDto());
                mInputManager.SetCommand(AsdexCommandType.TempData);

                try
                {
                    mNetworkClient.Hub.AddAsdexTempData(mDisplayContext.Facility.Id, mNewArea.ToDto());
                }
                catch
                {
                    mTempDataRepository.DeleteTempData(mNewArea.Id);
                }
            }
        }
        
        // A middle click while selecting runs the current command on every highlighted item.
        // Selection commands other than hide and delete are not handled here and return false.
        if (e.Button == Avalonia.Input.MouseButton.Middle && SelectingData)
        {
            switch (mInputManager.Command.Type)
            {
                // Hidden areas keep their polygons. RenderArea skips them by checking IsHidden.
                case AsdexCommandType.HideTempData:
                    mTempDataRepository.GetAll().Where(d => d.IsHighlighted).ToList().ForEach(d =>
                    {
                        d.IsHighlighted = false;
                        d.IsHidden = true;
                    });

                    mUndoManager.ClearStoredSetting();
                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                    BuildAreas();
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                        
                    return true;
                // Items that belong to a preset are not deleted one by one; their preset is
                // toggled instead. Other items are deleted on the server and then locally. The
                // ToList snapshot is needed because deleting changes the repository while the loop
                // runs.
                case AsdexCommandType.DeleteGlobalTempData:
                    if (mInputManager.IsReadonly)
                    {
                        mInputManager.SetCommand(mInputManager.Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                        
                        return true;
                    }
                    mUndoManager.ClearStoredSetting();

                    foreach (var data in mTempDataRepository.GetAll().Where(t => t.IsHighlighted).ToList())
                    {
                        if (data.PresetId == null)
                        {
                            mNetworkClient.Hub.DeleteAsdexTempData(mDisplayContext.Facility.Id, data.Id);
                            mTempDataRepository.DeleteTempData(data.Id);
                        }
                        else
                        {
                            mNetworkClient.Hub.ToggleAsdexTempDataPreset(mDisplayContext.Facility.Id, data.PresetId.Value);
                        }
                            
                    }

                    mInputManager.SetCommand(mInputManager.Command.PreviousCommand);

                    return true;
            }
            
            return false;
        }

        // Only left clicks go on to text and area hit-testing.
        if (e.Button != Avalonia.Input.MouseButton.Left)
        {
            return false;
        }
        
        // Text is tested before areas, so a text inside an area wins. GetClickedText looks at all
        // text, which is why hidden text is rejected here.
        var clickedText = GetClickedText(e.Location);
        if (clickedText is { IsHidden: false })
        {
            // While selecting, a click toggles the highlight. Under any other command the text is
            // only passed to the input manager as a slew.
            if (SelectingData)
            {
                clickedText.IsHighlighted = !clickedText.IsHighlighted;
                mInputManager.HandleTempDataSlew(clickedText);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }
            else
            {
                mInputManager.HandleTempDataSlew(clickedText);
            }
            return true;
        }

        if (!SelectingData)
        {
            return false;
        }
        
        // When areas overlap, the one whose TempDataType has the higher value is chosen.
        var clickedArea = mTempDataRepository.GetAllVisible(mTempDataPresetRepository)
            .OfType<TempArea>()
            .OrderByDescending(a => a.Type)
            .FirstOrDefault(t => t.Area.Contains(Engine.PointToGeoPoint(e.Location)));
        if (clickedArea != null)
        {
            clickedArea.IsHighlighted = !clickedArea.IsHighlighted;
            mInputManager.HandleTempDataSlew(clickedArea);
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Leader direction comes from the per-window setting first, then the data-block traits, then
    /// the window default. Directions SW, W and NW place the text block to the left of the leader's
    /// end; all others place it to the right.
    /// </summary>
    private void DrawText(TempText text)
    {
        var angle = 360;
        var preventOverlap = false;
        
        switch (text.GetLeaderDirection(mWindow.Id) ??
                text.GetDbTraits(mWindow.Id)?.LeaderDirection ??
                WindowSettings.LeaderDirection)
        {
            case LeaderDirection.N: angle = 360; break;
            case LeaderDirection.Default: case LeaderDirection.NE: angle = 45; break;
            case LeaderDirection.E: angle = 90; break;
            case LeaderDirection.SE: angle = 135; break;
            case LeaderDirection.S: angle = 180; break;
            case LeaderDirection.SW: preventOverlap = true; angle = 225; break;
            case LeaderDirection.W: preventOverlap = true; angle = 270; break;
            case LeaderDirection.NW: preventOverlap = true; angle = 315; break;
        }

        var fragments = new List<TextFragment>();
        var charSize = text.GetDbTraits(mWindow.Id)?.DataBlocksCharSize ?? WindowSettings.TempDataCharSize;
        var heightPixels = Engine.GetCharSize(FontType.Asdex, charSize).Height;
        var color = RenderUtils.ApplyColorBrightness(text.IsHighlighted ? sColorHighlight : sColorText, text.GetDbTraits(mWindow.Id)?.DataBlocksBrightness ?? WindowSettings.TempMapTextBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

        fragments.Add(new TextFragment(text.Line1, color, default, default, false, true));
        if (!string.IsNullOrWhiteSpace(text.Line2))
        {
            fragments.Add(new TextFragment(text.Line2, color, default, default, false, false));
        }

        var dataChar = text.GetDbTraits(mWindow.Id)?.DataBlocksCharSize ?? WindowSettings.TempDataCharSize;
        var width1 = Engine.MeasureText(text.Line1, FontType.Asdex, dataChar).Width;
        var width2 = Engine.MeasureText(text.Line2, FontType.Asdex, dataChar).Width;
        var maxWidth = Math.Max(width1, width2);
        var widestLinePreferFirst = width1 >= width2 ? 1 : 2;
        var widestLinePreferSecond = width2 >= width1 ? 2 : 1;
        
        var tempLen = text.GetDbTraits(mWindow.Id)?.LeaderLength ??
                      WindowSettings.LeaderLength;
        // Example: a leader length of 2 gives 30 pixels. A length of 0 draws no leader line, but
        // the text is still placed 10 pixels out so it does not sit on the anchor.
        var length = tempLen * 15;

        var textLocation = Engine.GeoPointToPoint(text.Location);
        NavCalc.GetDeltas(length == 0 ? 10 : length, angle, out var lx, out var ly);
        // The vertical delta is subtracted from screen Y, while the horizontal delta is added to
        // X.
        var lastPoint = new Point(textLocation.X + (int)lx, textLocation.Y - (int)ly);

        if (length > 0)
        {
            Engine.RenderLine(textLocation, lastPoint, TextZCoord, color);
        }

        var step = 0;

        // Step is either 0 or one line height. Example: with a 12-pixel font, stepSize is 14. For
        // NW with the second line at least as wide, step is 14 and the block moves up 14 pixels.
        // For SW or W, step is 14 only when the second line is wider. Only a per-window NW leader
        // uses the second-line rule.
        if (preventOverlap)
        {
            var stepSize = heightPixels + LINE_SPACING;
            var margin = -1;
            step = stepSize * (margin + (text.GetLeaderDirection(mWindow.Id) == LeaderDirection.NW ? widestLinePreferSecond : widestLinePreferFirst));
        }
        
        // The block's top sits half a line height above the leader's end. It starts 2 pixels to
        // the right of it, or maxWidth plus 2 pixels to the left of it on the west side.
        Engine.RenderText(new TextBlock(fragments, LINE_SPACING), new Point(lastPoint.X + (preventOverlap ? -2 - maxWidth : 2), lastPoint.Y - heightPixels / 2 - step), TextZCoord, FontType.Asdex, charSize);
    }

    /// <summary>
    /// Uses the same colour and brightness as the text, so a highlighted text's anchor turns blue
    /// too.
    /// </summary>
    private void DrawTextAnchor(TempText text)
    {
        var color = RenderUtils.ApplyColorBrightness(text.IsHighlighted ? sColorHighlight : sColorText, text.GetDbTraits(mWindow.Id)?.DataBlocksBrightness ?? WindowSettings.TempMapTextBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
        Engine.RenderAtGeoPoint(mTextAnchor, text.Location, 0, 1, false, new LineStripRenderOptions(color));
    }
    
    /// <summary>
    /// Render order is: a pending rebuild, the outlines of visible areas, the filled polygons, the
    /// strip of the area being drawn, and finally the texts.
    /// </summary>
    public void Render()
    {
        if (NeedBuildAreas)
        {
            NeedBuildAreas = false;
            BuildAreas();
        }
        
        foreach (var area in mTempDataRepository.GetAllVisible(mTempDataPresetRepository).OfType<TempArea>())
        {
            var color = area.IsHighlighted
                ? RenderUtils.ApplyColorBrightness(sColorHighlight, WindowSettings.TempMapAreasBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE)
                : RenderUtils.ApplyColorBrightness(area.Type == TempDataType.ClosedArea ? sColorClosedArea : sColorRestrictedArea, WindowSettings.TempMapAreasBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);
            
            Engine.RenderLineStrip(area.Area.Points, GetZCoord(area.Type), color);
        }

        foreach (var areaId in mClosedAreas.Keys)
        {
            RenderArea(areaId, mClosedAreas[areaId]);
        }
        
        foreach (var areaId in mRestrictedAreas.Keys)
        {
            RenderArea(areaId, mRestrictedAreas[areaId]);
        }
        
        if (DrawingNewArea)
        {
            Engine.RenderLineStrip([..NewAreaPoints, mMouseCoords], DrawingZCoord, sColorDraw);
        }

        // A text is shown when it is not hidden and either has no preset or its preset is active.
        foreach (var text in mTempDataRepository.GetAllText().Where(t => !t.IsHidden && (!t.PresetId.HasValue || mTempDataPresetRepository.GetAllActivePresetsIds().Contains(t.PresetId.Value))))
        {
            DrawTextAnchor(text);
            
            // A per-window value of true always shows the data block, and false always hides it.
            // When there is no per-window value, the window's ShowDataBlocks setting and the
            // traits' DataBlocksOff decide. The anchor is drawn in every case.
            if (text.GetShowDataBlock(mWindow.Id) != true)
            {
                if (text.GetShowDataBlock(mWindow.Id) != null || !WindowSettings.ShowDataBlocks)
                {
                    continue;
                }

                if (text.GetDbTraits(mWindow.Id)?.DataBlocksOff == true)
                {
                    continue;
                }
            }

            DrawText(text);
        }
    }

    /// <summary>
    /// Polygons stay in the maps even while their area is hidden or its preset is inactive, so
    /// visibility is checked again here on every frame.
    /// </summary>
    private void RenderArea(string id, Polygon polygon)
    {
        var area = mTempDataRepository.GetAllAreas().FirstOrDefault(a => a.Id == id);
        if (area == null || area.IsHidden || (area.PresetId.HasValue && !mTempDataPresetRepository.GetAllActivePresetsIds().Contains(area.PresetId.Value)))
        {
            return;
        }
        
        var color = area.IsHighlighted
            ? RenderUtils.ApplyColorBrightness(sColorHighlight, WindowSettings.TempMapAreasBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE)
            : area.Type == TempDataType.ClosedArea 
                ? RenderUtils.ApplyColorBrightness(sColorClosedArea, WindowSettings.TempMapAreasBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE)
                : RenderUtils.ApplyColorBrightness(sColorRestrictedArea, WindowSettings.TempMapAreasBrightness, AsdexDisplayContext.MIN_BRIGHTNESS_VALUE);

        // The shader rotation comes from the first vertex's screen position. For example, the
        // point (100, 30) gives (120 + 100) % 50 = 20, which is passed as -20. It changes as the
        // view moves, and negative coordinates can give a negative remainder.
        var point = (PointF) Engine.GeoPointToPoint(area.Area.Points[0]);
        var distort = (4 * point.Y + point.X) % 50;
            
        Engine.Render(polygon, new PolygonRenderOptions(color, Shader.AsdexTempArea, new Dictionary<ShaderUniform, object> { [ShaderUniform.Cross3Rotation] = -distort }));
    }

    /// <summary>
    /// Returns the text nearest the click, across all text including hidden text, if it lies within
    /// the hover range; otherwise returns null. It also returns null when the repository holds no
    /// text.
    /// </summary>
    private TempText GetClickedText(Point loc)
    {
        var clickLocation = Engine.PointToGeoPoint(loc);
        var clicked =
            mTempDataRepository.GetAllText().OrderBy(a => a.Location.DistanceTo(clickLocation, mDisplayContext.LongitudeScaleFactor))
                .FirstOrDefault();

        if (clicked == null)
        {
            return null;
        }

        var maxHoverRange = GeoCalc.FeetToDegrees(MAX_HOVER_RANGE_FEET);
        return clicked.Location.DistanceTo(clickLocation, mDisplayContext.LongitudeScaleFactor) <= maxHoverRange ? clicked : null;
    }

    /// <summary>
    /// Frees every engine object this element built and unregisters it from the event bus. The
    /// mIsDisposed check makes a second call do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }
        
        if (disposing)
        {
            mClosedAreas.Values.ToList().ForEach(e => Engine.Deconstruct(e));
            mRestrictedAreas.Values.ToList().ForEach(e => Engine.Deconstruct(e));
            Engine.Deconstruct(mTextAnchor);

            EventBus.Unregister(this);
        }
        base.Dispose(disposing);
    }
}
