/*
 * Draws and edits temporary map data on one SaabSaid display window: closed and restricted areas,
 * plus text markers with leaders. Areas from the temp-data repository become engine polygons, kept
 * in two dictionaries keyed by area id. Initialize builds them, refresh events rebuild them, and
 * Dispose releases them. The input manager's current command drives mouse handling. During an
 * area-defining command, clicks add vertices to mNewArea, and finishing stores the area locally
 * and sends it through the network hub. During a selecting command, clicks toggle highlight on
 * nearby text or areas, and a middle click hides or deletes everything highlighted. Render draws
 * area outlines, filled polygons, the in-progress outline and each text's anchor, leader and
 * lines, with this window's data-block traits taking precedence over window settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.TempData;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Common;
using Quamerio.Nas.Data.VideoMaps;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.IInputManager;

// ReSharper disable once CheckNamespace
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements
{
    public class WindowElementTempData : WindowElement, IDisplayElement, ICursorChanger, IInputSink
    {
        /// <summary>
        /// Pixel gap added to the font line height when shifting left-side text blocks vertically
        /// in DrawText.
        /// </summary>
        private const int LINE_SPACING = 2;
        /// <summary>
        /// Converted to degrees with GeoCalc.FeetToDegrees; text closer than this to the cursor or
        /// a click counts as hit, both for cursor changes and for GetClickedText.
        /// </summary>
        private const int MAX_HOVER_RANGE_FEET = 150;

        // Tiny symbol centered around [0,0]
        private static readonly List<GeoPoint> TEXT_ANCHOR_POINTS =
        [
            new(0.000099, 0.0000045), new(0.0000225, 0.0000315), new(0.0000225, 0.0001125),
            new(-0.000027, 0.0000495), new(-0.000103500, 0.0000720), new(-0.00005850, 0.0000045),
            new(-0.000103500, -0.0000630), new(-0.000027, -0.0000405), new(0.0000225, -0.000103500),
            new(0.0000225, -0.0000225), new(0.000099, 0.0000045),
        ];

        /// <summary>
        /// The highlight colour replaces both the area-type colour and the text colour of any
        /// highlighted item.
        /// </summary>
        private static readonly Color sColorHighlight = Color.Blue;
        private static readonly Color sColorText = Color.White;
        private static readonly Color sColorClosedArea = Color.Red;
        private static readonly Color sColorRestrictedArea = Color.Yellow;
        private static readonly Color sColorDraw = Color.White;

        private readonly IInputManager mInputManager;
        private readonly INetworkClient mNetworkClient;
        private readonly ISaabSaidTempDataRepository mTempDataRepository;
        private readonly ISaabSaidTempDataPresetRepository mTempDataPresetRepository;
        private readonly ISaabSaidUndoManager mUndoManager;

        /// <summary>
        /// Base depth; the Z properties below stack each layer at a fixed step above it.
        /// </summary>
        private readonly double mZCoord = -7;
        /// <summary>
        /// Engine polygons keyed by TempArea.Id, one dictionary per area type. BuildAreas keeps
        /// them in step with the repository, and each entry must be released with
        /// Engine.Deconstruct.
        /// </summary>
        private readonly Dictionary<string, Polygon> mClosedAreas = new();
        private readonly Dictionary<string, Polygon> mRestrictedAreas = new();
        /// <summary>
        /// Built once in Initialize and drawn at every visible text location, so Render and Dispose
        /// rely on Initialize having run.
        /// </summary>
        private LineStrip mTextAnchor;
        /// <summary>
        /// Last cursor position while drawing. Render appends it as the final point of the
        /// in-progress outline, so the last edge follows the mouse.
        /// </summary>
        private GeoPoint mMouseCoords = GeoPoint.Zero;
        /// <summary>
        /// Replaced with a new TempArea whenever the command switches to a define-area command.
        /// NewAreaPoints reads through it, so the drawing paths need that event to have arrived
        /// first.
        /// </summary>
        private TempArea mNewArea;

        public WindowElementTempData(
            SaabSaidDisplayContext displayContext,
            SaabSaidWindow window,
            ISaabSaidWindowManager windowManager,
            IInputManager inputManager,
            INetworkClient networkClient,
            ISaabSaidTempDataRepository tempDataRepository,
            ISaabSaidTempDataPresetRepository tempDataPresetRepository,
            ISaabSaidUndoManager undoManager)
            : base(displayContext, window, windowManager)
        {
            mInputManager = inputManager;
            mNetworkClient = networkClient;
            mTempDataRepository = tempDataRepository;
            mUndoManager = undoManager;
            // Registration lets the HandleEvent overloads receive events in this display's scope;
            // Dispose unregisters.
            EventBus.Register(this, DisplaySettings.EventScope);
            mTempDataPresetRepository = tempDataPresetRepository;
        }

        private bool DrawingNewArea => mInputManager.Command.Type == SaabSaidCommandType.DefineRestrictedArea ||
            mInputManager.Command.Type == SaabSaidCommandType.DefineClosedArea;

        private bool SelectingData => mInputManager.Command.Type.SelectsTempData();

        /// <summary>
        /// Returns the live point list of the area being drawn, so Add, Clear and RemoveRange on it
        /// edit mNewArea directly.
        /// </summary>
        private List<GeoPoint> NewAreaPoints => mNewArea.Area.Points;

        /// <summary>
        /// Gives each layer its own depth. With mZCoord -7: restricted areas -7, closed areas -6.9,
        /// text and leaders -6.8, in-progress outline -6.7.
        /// </summary>
        private double RestrictedAreaZCoord => mZCoord;
        private double ClosedAreaZCoord => mZCoord + .1;
        private double TextZCoord => mZCoord + .2;
        private double DrawingZCoord => mZCoord + .3;

        public int InputPriority { get; } = 7;
        public int CursorPriority { get; } = 7;

        #region Event Handlers 

        /// <summary>
        /// Reconciles the polygon dictionaries with the repository's current areas.
        /// </summary>
        public void HandleEvent(RefreshSaabSaidTempDataRequested a)
        {
            BuildAreas();
        }

        /// <summary>
        /// Applies an edited trait area only when it belongs to this window. Every text whose
        /// location lies inside the area gets the new traits. When the area is new,
        /// SetLeaderDirection is first called with just the window id.
        /// </summary>
        public void HandleEvent(SaabSaidDbTraitAreaEdited e)
        {
            if (mWindow.Id != e.WindowId)
                return;

            var texts = mTempDataRepository.GetAllText()
                .Where(t => e.DataBlockArea.Area.Contains(t.Location)).ToList();

            foreach (var text in texts)
            {
                if (e.NewArea)
                    text.SetLeaderDirection(mWindow.Id);

                text.SetDbTraits(mWindow.Id, e.DataBlockArea.Traits);
            }
        }

        /// <summary>
        /// Clears this window's traits on every text inside each deleted area. There is no window
        /// id check in this handler.
        /// </summary>
        public void HandleEvent(SaabSaidDbAreasDeleted e)
        {
            foreach (var area in e.Areas)
            {
                var texts = mTempDataRepository.GetAllText().Where(t => area.Contains(t.Location)).ToList();

                foreach (var text in texts)
                {
                    text.SetDbTraits(mWindow.Id, null);
                }
            }
        }

        /// <summary>
        /// Entering a define-area command starts a fresh TempArea of the matching type and returns
        /// early, so the cleanup for the old command below is skipped.
        /// </summary>
        public void HandleEvent(SaabSaidCommandChanged e)
        {
            switch (e.NewCommand.Type)
            {
                case SaabSaidCommandType.DefineRestrictedArea:
                    mNewArea = new TempArea(SaabSaidTempDataType.RestrictedArea);
                    return;
                case SaabSaidCommandType.DefineClosedArea:
                    mNewArea = new TempArea(SaabSaidTempDataType.ClosedArea);
                    return;
            }

            switch (e.OldCommand.Type)
            {
                case SaabSaidCommandType.DefineClosedArea:
                case SaabSaidCommandType.DefineRestrictedArea:
                    // Finishing or leaving a drawing for TempData requests a repaint so the
                    // rubber-band outline disappears.
                    if (e.NewCommand.Type == SaabSaidCommandType.TempData)
                        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                    break;
                case SaabSaidCommandType.SaveTempDataPresetText:
                case SaabSaidCommandType.HideTempData:
                case SaabSaidCommandType.DeleteGlobalTempData:
                    // Leaving one of these selection commands drops every highlight. ToList copies
                    // the items before ForEach changes them.
                    mTempDataRepository.GetAll().ToList().ForEach(d => d.IsHighlighted = false);
                    break;
                case SaabSaidCommandType.SaveTempDataPreset:
                {
                    // Highlights are kept when moving on to SaveTempDataPresetText, so that step
                    // still sees the selection; any other next command clears them.
                    EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Captured), DisplaySettings.EventScope);

                    if (e.NewCommand.Type != SaabSaidCommandType.SaveTempDataPresetText)
                    {
                        mTempDataRepository.GetAll().ToList().ForEach(d => d.IsHighlighted = false);
                    }

                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// All work here is synchronous, so a completed task is returned.
        /// </summary>
        public Task Initialize()
        {
            BuildAreas();

            mTextAnchor =
                Engine.ConstructLineStrip(TEXT_ANCHOR_POINTS, TextZCoord, 1, LineStyle.Solid, Color.Empty);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes polygons whose ids no longer appear in the repository, then builds polygons for
        /// repository areas that have none. A polygon whose id still exists is kept as built, so
        /// changed points under the same id are not rebuilt here. Hidden areas remain in the
        /// repository and keep their polygons; RenderArea skips them.
        /// </summary>
        public void BuildAreas()
        {
            // Delete areas
            foreach (var id in mClosedAreas.Keys.Where(k => !mTempDataRepository.GetAllAreas().Any(a => a.Id == k)))
            {
                Engine.Deconstruct(mClosedAreas[id]);
                mClosedAreas.Remove(id);
            }

            foreach (var id in mRestrictedAreas.Keys.Where(k => !mTempDataRepository.GetAllAreas().Any(a => a.Id == k)))
            {
                Engine.Deconstruct(mRestrictedAreas[id]);
                mRestrictedAreas.Remove(id);
            }

            // Add areas
            foreach (var area in mTempDataRepository.GetAllAreas().Where(a =>
                         a.Type == SaabSaidTempDataType.ClosedArea && !mClosedAreas.ContainsKey(a.Id)))
            {
                BuildArea(area);
            }

            foreach (var area in mTempDataRepository.GetAllAreas().Where(a =>
                         a.Type == SaabSaidTempDataType.RestrictedArea && !mRestrictedAreas.ContainsKey(a.Id)))
            {
                BuildArea(area);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, which is why BuildAreas skips ids already
        /// present. Every type other than ClosedArea is stored as restricted.
        /// </summary>
        private void BuildArea(TempArea area)
        {
            var polygon = Engine.ConstructPolygon(area.Area.Points, GetZCoord(area.Type));

            if (area.Type == SaabSaidTempDataType.ClosedArea)
            {
                mClosedAreas.Add(area.Id, polygon);
            }
            else
            {
                mRestrictedAreas.Add(area.Id, polygon);
            }
        }

        /// <summary>
        /// Types other than the two area types fall back to the base depth.
        /// </summary>
        private double GetZCoord(SaabSaidTempDataType type) =>
            type switch
            {
                SaabSaidTempDataType.RestrictedArea => RestrictedAreaZCoord,
                SaabSaidTempDataType.ClosedArea => ClosedAreaZCoord,
                _ => mZCoord,
            };

        /// <summary>
        /// Tracks the cursor only while an area is being drawn and requests a repaint so the
        /// outline's last edge follows it. It returns false in every case.
        /// </summary>
        bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
        {
            if (!DrawingNewArea)
                return false;

            mMouseCoords = Engine.PointToGeoPoint(e.Location);
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);

            return false;
        }

        /// <summary>
        /// Returns true, after asking for the Select cursor only if it is not already shown, when
        /// the cursor is over something clickable. A visible text within range counts for commands
        /// that either process on temp-data slew or select data. A visible area containing the
        /// cursor counts only for selecting commands. Nothing matches while an icon is selected or
        /// the window is inactive.
        /// </summary>
        bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
        {
            if (mDisplayContext.SelectedIcon != null || !mWindow.IsActiveWindow)
                return false;

            // Find clicked text
            if (mInputManager.Command.Type != SaabSaidCommandType.None &&
                (mInputManager.Command.ProcessOnTempDataSlew || SelectingData))
            {
                // The text check reads the global cursor position converted to client coordinates,
                // while the area check below uses the event location.
                var mouseLocation = Engine.PointToGeoPoint(Engine.PointToClient(GCursor.Position));
                var maxHoverRange = GeoCalc.FeetToDegrees(MAX_HOVER_RANGE_FEET);

                // Distance uses the display's longitude scale factor. Only items returned by
                // GetAllVisible are considered.
                if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).OfType<TempText>().Any(t =>
                        t.Location.DistanceTo(mouseLocation, mDisplayContext.LongitudeScaleFactor) < maxHoverRange))
                {
                    if (mWindowManager.CurrentCursorType != CursorType.Select)
                    {
                        EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Select),
                            DisplaySettings.EventScope);
                    }

                    return true;
                }
            }

            if (!SelectingData)
                return false;

            // Find clicked area
            if (mTempDataRepository.GetAllVisible(mTempDataPresetRepository).OfType<TempArea>().Any(t =>
                    t.Area.Contains(Engine.PointToGeoPoint(e.Location))))
            {
                if (mWindowManager.CurrentCursorType != CursorType.Select)
                {
                    EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Select),
                        DisplaySettings.EventScope);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Steps run in order: area drawing first, then middle-click actions on highlighted data,
        /// then left-click hits on text, then left-click hits on areas. Each step returns true once
        /// it has consumed the click.
        /// </summary>
        public bool HandleMouseDown(CRCMouseEventArgs e)
        {
            if (!mWindow.IsActiveWindow)
                return false;

            if (DrawingNewArea)
            {
                var pt = Engine.PointToGeoPoint(e.Location);

                // A left click adds a vertex unless the new edge, from the last point to the
                // click, crosses an existing edge anywhere other than the last point. A rejected
                // click is still consumed. With points A,B,C the loop tests edges AB and BC; BC
                // shares C with the new edge, so a touch at C is allowed. With fewer than two
                // points the loop does not run.
                if (e.Button == MouseButton.Left)
                {
                    // Check intersection
                    for (var i = 0; i < NewAreaPoints.Count - 1; i++)
                    {
                        GeoCalc.FindIntersection(NewAreaPoints[^1], pt,
                            NewAreaPoints[i], NewAreaPoints[i + 1],
                            out _, out var crosses, out var where, out _, out _);

                        if (crosses && where != NewAreaPoints[^1])
                            return true;
                    }

                    NewAreaPoints.Add(pt);
                    EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                }

                // Drawing ends on a middle click or as soon as the list holds 20 points, so the
                // left click that adds the 20th point also finishes the polygon in the same call.
                if (e.Button == MouseButton.Middle || NewAreaPoints.Count == 20)
                {
                    // End drawing
                    if (NewAreaPoints.Count < 3)
                    {
                        NewAreaPoints.Clear();
                        mInputManager.ShowSystemResponse("BAD POLYGON,REDRAW POINT");
                        return true;
                    }

                    // Check intersection
                    for (var i = 0; i < NewAreaPoints.Count - 1; i++)
                    {
                        GeoCalc.FindIntersection(NewAreaPoints[^1], NewAreaPoints[0],
                            NewAreaPoints[i], NewAreaPoints[i + 1],
                            out _, out var crosses, out var where, out _, out _);

                        if (crosses && where != NewAreaPoints[0] && where != NewAreaPoints[^1])
                        {
                            NewAreaPoints.RemoveRange(Math.Max(NewAreaPoints.Count - 2, 1),
                                Math.Min(2, NewAreaPoints.Count - 1));

                            return true;
                        }
                    }

                    // Repeats the first point so the stored outline is a closed ring.
                    NewAreaPoints.Add(NewAreaPoints[0]);

                    // In read-only state the command reverts to the previous one and nothing is
                    // saved.
                    if (mInputManager.IsReadonly)
                    {
                        mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                        mInputManager.ShowSystemResponse("NOT ALLOWED IN CURRENT STATE");
                        return true;
                    }

                    // The area is stored locally and the command switched before the hub call. If
                    // that call throws, the local copy is deleted so the repository does not keep
                    // an area the server never received.
                    mUndoManager.ClearStoredSetting();
                    mTempDataRepository.AddTempData(mNewArea.ToDto());
                    mInputManager.SetCommand(SaabSaidCommandType.TempData);

                    try
                    {
                        mNetworkClient.Hub.AddSaabSaidTempData(mDisplayContext.Facility.Id, mNewArea.ToDto());
                    }
                    catch (Exception)
                    {
                        mTempDataRepository.DeleteTempData(mNewArea.Id);
                    }
                }
            }

            // Clicks from the drawing branch that were not returned above also reach these checks.
            if (e.Button == MouseButton.Middle && SelectingData)
            {
                switch (mInputManager.Command.Type)
                {
                    // Each highlighted item is unhighlighted and hidden, then the previous command
                    // is restored. BuildAreas and a repaint follow.
                    case SaabSaidCommandType.HideTempData:
                        // Hide highlited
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
                    // Items without a preset are deleted on the hub and then locally; items from a
                    // preset toggle that preset on the hub instead. These hub calls have no
                    // exception handling of their own.
                    case SaabSaidCommandType.DeleteGlobalTempData:
                    {
                        if (mInputManager.IsReadonly)
                        {
                            mInputManager.SetCommand(mInputManager.Command.PreviousCommand, "NOT ALLOWED IN CURRENT STATE");
                            return true;
                        }

                        mUndoManager.ClearStoredSetting();

                        // Toggle-delete highlited
                        foreach (var selected in mTempDataRepository.GetAll().Where(t => t.IsHighlighted).ToList())
                        {
                            if (selected.PresetId == null)
                            {
                                // Delete
                                mNetworkClient.Hub.DeleteSaabSaidTempData(mDisplayContext.Facility.Id, selected.Id);
                                mTempDataRepository.DeleteTempData(selected.Id);
                            }
                            else
                            {
                                // Toggle
                                mNetworkClient.Hub.ToggleSaabSaidTempDataPreset(mDisplayContext.Facility.Id,
                                    selected.PresetId.Value);
                            }
                        }

                        mInputManager.SetCommand(mInputManager.Command.PreviousCommand);
                        return true;
                    }
                }
            }

            // Only left clicks go on to hit-testing.
            if (e.Button != MouseButton.Left)
                return false;

            // Text is tested before areas, so a text lying over an area takes the click.
            var clickedText = GetClickedText(e.Location);

            // GetClickedText picks from all text, hidden included, so when the nearest text is
            // hidden the click falls through to the area check.
            if (clickedText != null && !clickedText.IsHidden)
            {
                if (SelectingData)
                {
                    // In a selecting command the click toggles highlight as well as reporting the
                    // slew; otherwise it only reports the slew to the input manager.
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
                return false;

            // If click wasn't detected directly on text, check areas
            var clickedArea = mTempDataRepository.GetAllVisible(mTempDataPresetRepository).OfType<TempArea>().OrderByDescending(a => a.Type).FirstOrDefault(t => t.Area.Contains(Engine.PointToGeoPoint(e.Location)));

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
        /// Layers are drawn in order: outlines of visible areas, filled polygons, the in-progress
        /// outline, then text anchors and data blocks.
        /// </summary>
        public void Render()
        {
            // Render Areas
            foreach (var area in mTempDataRepository.GetAllVisible(mTempDataPresetRepository).OfType<TempArea>())
            {
                // Highlighted areas use the highlight colour; all area colours are scaled by the
                // window's area brightness.
                var color = area.IsHighlighted
                    ? RenderUtils.ApplyColorBrightness(sColorHighlight, WindowSettings.TempMapAreasBrightness)
                    : RenderUtils.ApplyColorBrightness(
                        area.Type == SaabSaidTempDataType.ClosedArea ? sColorClosedArea : sColorRestrictedArea,
                        WindowSettings.TempMapAreasBrightness);

                Engine.RenderLineStrip(area.Area.Points, GetZCoord(area.Type), color);
            }

            // Render closed areas
            foreach (var closedArea in mClosedAreas.Keys)
            {
                RenderArea(closedArea, mClosedAreas[closedArea]);
            }

            // Render restricted areas
            foreach (var closedArea in mRestrictedAreas.Keys)
            {
                RenderArea(closedArea, mRestrictedAreas[closedArea]);
            }

            // Render new area
            if (DrawingNewArea)
            {
                // The outline is left open, ending at the cursor, until drawing finishes and the
                // first point is appended.
                Engine.RenderLineStrip([..NewAreaPoints, mMouseCoords], DrawingZCoord, sColorDraw);
            }

            // Render texts
            foreach (var text in mTempDataRepository.GetAllText().Where(t => !t.IsHidden && !(t.PresetId.HasValue && !mTempDataPresetRepository.GetAllActivePresetsIds().Contains(t.PresetId.Value))))
            {
                DrawTextAnchor(text);

                var showText = text.GetShowDataBlock(mWindow.Id);

                // Data-block rule: a per-window value of true draws the lines and false skips
                // them. With no value, the window's ShowDataBlocks setting decides, but this
                // window's traits can still switch data blocks off.
                if (showText is not true)
                {
                    if (showText is null && WindowSettings.ShowDataBlocks)
                    {
                        if (text.GetDbTraits(mWindow.Id)?.DataBlocksOff is true)
                            continue;
                    }
                    else
                        continue;
                }

                DrawText(text);
            }
        }

        /// <summary>
        /// The leader direction comes from the text's per-window value, then this window's traits,
        /// then the window setting. Default is treated like NE. The three west-side directions set
        /// downSide, which places the text block to the left of the leader end.
        /// </summary>
        private void DrawText(TempText text)
        {
            var ang = 360;
            var downSide = false;

            switch (text.GetLeaderDirection(mWindow.Id) ?? text.GetDbTraits(mWindow.Id)?.LeaderDirection ?? WindowSettings.LeaderDirection)
            {
                case LeaderDirection.N:
                    ang = 360;
                    break;
                case LeaderDirection.Default:
                case LeaderDirection.NE:
                    ang = 45;
                    break;
                case LeaderDirection.E:
                    ang = 90;
                    break;
                case LeaderDirection.SE:
                    ang = 135;
                    break;
                case LeaderDirection.S:
                    ang = 180;
                    break;
                case LeaderDirection.SW:
                    downSide = true;
                    ang = 225;
                    break;
                case LeaderDirection.W:
                    downSide = true;
                    ang = 270;
                    break;
                case LeaderDirection.NW:
                    downSide = true;
                    ang = 315;
                    break;
            }

            var text1 = new List<TextFragment>();
            // Character size and brightness also follow the traits-then-window-settings order.
            var textSize = text.GetDbTraits(mWindow.Id)?.DataBlocksCharSize ?? WindowSettings.TempDataCharSize;
            var heightPerLine = Engine.GetCharSize(FontType.SaabSaid, textSize).Height;

            var color = RenderUtils.ApplyColorBrightness(
                text.IsHighlighted ? sColorHighlight : sColorText,
                text.GetDbTraits(mWindow.Id)?.DataBlocksBrightness ?? WindowSettings.TempMapTextBrightness);

            text1.Add(new TextFragment(text.Line1, color, default, null, false, true));

            if (!string.IsNullOrWhiteSpace(text.Line2))
            {
                text1.Add(new TextFragment(text.Line2, color, default, null, false, false));
            }

            var textSz = text.GetDbTraits(mWindow.Id)?.DataBlocksCharSize ?? WindowSettings.TempDataCharSize;
            var firstLineLength = Engine.MeasureText(text.Line1, FontType.SaabSaid, textSz).Width;
            var secondLineLength = Engine.MeasureText(text.Line2, FontType.SaabSaid, textSz).Width;

            // longestLine lets left-side text be right-aligned so its right edge sits 2 pixels
            // left of the leader end.
            var longestLine = Math.Max(firstLineLength, secondLineLength);
            var firstLineLongest = firstLineLength >= secondLineLength;
            // Picks the second line when it is at least as long as the first.
            var downSideLine = secondLineLength >= firstLineLength ? 2 : 1;

            // Calculate leader length
            var leaderLength = (text.GetDbTraits(mWindow.Id)?.LeaderLength ?? WindowSettings.LeaderLength) * 15;

            // Draw leader
            var textLoc = Engine.GeoPointToPoint(text.Location);
            // A zero length still uses 10 for the offset so the text clears the anchor, though no
            // line is drawn. latDelta is subtracted because screen Y grows downward.
            NavCalc.GetDeltas(leaderLength == 0 ? 10 : leaderLength, ang, out var longDelta, out var latDelta);
            var textEndLoc = new Point(textLoc.X + (int) longDelta, textLoc.Y - (int) latDelta);

            if (leaderLength > 0)
                Engine.RenderLine(textLoc, textEndLoc, TextZCoord, color, 1, LineStyle.Solid, false);

            // Calculate text position
            var yOffset = 0;

            // Raises left-side text by whole lines, (heightPerLine + LINE_SPACING) each. With a
            // 12-pixel line height, W direction and a longer second line, the result is (-1 + 2) ×
            // 14 = 14, so the block moves up 14 pixels and its second line is centred on the
            // leader end. When the first line is longest the offset is 0.
            if (downSide)
            {
                var lineOffset = (heightPerLine + LINE_SPACING) * (-1 +
                                                                   (text.GetLeaderDirection(mWindow.Id) ==
                                                                    LeaderDirection.NW
                                                                       ? downSideLine
                                                                       : firstLineLongest
                                                                           ? 1
                                                                           : 2));

                yOffset = lineOffset;
            }

            // Right-side text starts 2 pixels past the leader end. The Y position centres the
            // first line vertically on the leader end before yOffset is applied.
            Engine.RenderText(
                new TextBlock(text1, 2),
                new Point(textEndLoc.X + (downSide ? -2 - longestLine : 2), textEndLoc.Y - heightPerLine / 2 - yOffset),
                TextZCoord,
                FontType.SaabSaid,
                textSize);
        }

        /// <summary>
        /// Uses the same colour and brightness rule as the text, so an anchor highlights together
        /// with its lines.
        /// </summary>
        private void DrawTextAnchor(TempText text)
        {
            var color = RenderUtils.ApplyColorBrightness(
                text.IsHighlighted ? sColorHighlight : sColorText,
                text.GetDbTraits(mWindow.Id)?.DataBlocksBrightness ?? WindowSettings.TempMapTextBrightness);

            Engine.RenderAtGeoPoint(mTextAnchor, text.Location, 0, 1, false, new LineStripRenderOptions(color));
        }

        /// <summary>
        /// Looks the area up by id and returns without drawing if it is missing, hidden or belongs
        /// to an inactive preset. This applies the same visibility rule used for texts.
        /// </summary>
        private void RenderArea(string id, Polygon polygon)
        {
            var tempArea = mTempDataRepository.GetAllAreas().FirstOrDefault(a => a.Id == id);

            if (tempArea == null || tempArea.IsHidden || (tempArea.PresetId.HasValue && !mTempDataPresetRepository.GetAllActivePresetsIds().Contains(tempArea.PresetId.Value)))
                return;

            // Determine color
            Color color;

            if (tempArea.IsHighlighted)
                color = RenderUtils.ApplyColorBrightness(sColorHighlight, WindowSettings.TempMapAreasBrightness);
            else if (tempArea.Type == SaabSaidTempDataType.ClosedArea)
            {
                color = RenderUtils.ApplyColorBrightness(sColorClosedArea, WindowSettings.TempMapAreasBrightness);
            }
            else
            {
                color = RenderUtils.ApplyColorBrightness(sColorRestrictedArea, WindowSettings.TempMapAreasBrightness);
            }

            // The shader's LeadingEdge uniform depends on where the first vertex lands on screen.
            // A vertex at (100, 30) gives (120 + 100) % 50 = 20, passed as -20.
            var origin = Engine.GeoPointToPoint(tempArea.Area.Points[0]);
            var grassOffset = (4 * origin.Y + origin.X) % 50f;

            Engine.Render(polygon, new PolygonRenderOptions(color, Shader.SaabSaidTempArea, new Dictionary<ShaderUniform, object>
            {
                [ShaderUniform.LeadingEdge] = -grassOffset,
            }));
        }

        /// <summary>
        /// Orders all text by scaled distance to the click and takes the nearest. It returns null
        /// when there is no text or the nearest one is beyond MAX_HOVER_RANGE_FEET.
        /// </summary>
        private TempText GetClickedText(Point loc)
        {
            var clickLocation = Engine.PointToGeoPoint(loc);

            var closest =
                mTempDataRepository.GetAllText()
                    .OrderBy(a =>
                        a.Location.DistanceTo(clickLocation, mDisplayContext.LongitudeScaleFactor))
                    .FirstOrDefault();

            if (closest == null)
                return null;

            var maxHoverRange = GeoCalc.FeetToDegrees(MAX_HOVER_RANGE_FEET);

            if (closest.Location.DistanceTo(clickLocation, mDisplayContext.LongitudeScaleFactor) > maxHoverRange)
                return null;

            return closest;
        }

        /// <summary>
        /// Releases every area polygon and the anchor strip, then unregisters from the event bus; a
        /// second call returns at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mIsDisposed)
                return;

            if (disposing)
            {
                // ToList copies the values before each polygon is deconstructed.
                mClosedAreas.Values.ToList().ForEach(e => Engine.Deconstruct(e));
                mRestrictedAreas.Values.ToList().ForEach(e => Engine.Deconstruct(e));
                Engine.Deconstruct(mTextAnchor);

                EventBus.Unregister(this);
            }

            base.Dispose(disposing);
        }
    }
}
