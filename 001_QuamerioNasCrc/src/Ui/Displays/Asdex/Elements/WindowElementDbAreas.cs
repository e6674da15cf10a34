/*
 * Lets the user draw, select and delete polygonal data block trait areas in one ASDEX window, and
 * draws them. Every handler first checks the input manager's current command, so that command
 * decides which behaviour is active. A command-change event starts a fresh in-progress area.
 * Mouse-down clicks add vertices, reject edges that cross, and close and commit the polygon. Mouse
 * moves track the cursor for a live preview, and Render draws the stored areas and the in-progress
 * outline. The in-progress area and last mouse position are shared state between these handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.IInputManager;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// Represents a visual element responsible for defining and rendering data block trait areas
/// within an ASDEX window.
/// </summary>
/// <remarks>This class handles user input for creating, selecting, and deleting DB area polygons, manages the
/// rendering of defined and in-progress areas, and coordinates with input and undo management systems. All
/// interactions with DB areas are scoped to the current event scope.</remarks>
public class WindowElementDbAreas : WindowElement, IDisplayElement, IInputSink, ICursorChanger {
    /// <summary>
    /// Depth value passed to every RenderLineStrip call made by this element.
    /// </summary>
    private readonly double mZCoord;
    private readonly IInputManager mInputManager;
    private readonly IAsdexUndoManager mUndoManager;
    private static readonly Color sColorDbOff = Color.Red;
    private static readonly Color sColorTrait = Color.Lime;
    private static readonly Color sColorDraw = Color.White;

    private bool DrawingNewArea => mInputManager.Command.Type == AsdexCommandType.DefineOffArea ||
                                   mInputManager.Command.Type == AsdexCommandType.DefineTraitArea;

    private bool SelectingArea => mInputManager.Command.Type == AsdexCommandType.ModifyTraitArea ||
                                  mInputManager.Command.Type == AsdexCommandType.DeleteOneDbArea;

    /// <summary>
    /// Only HandleEvent replaces this instance; once committed, the same object is stored in the
    /// window settings.
    /// </summary>
    private DataBlockTraitArea mNewDbTraitArea;

    /// <summary>
    /// Aliases the in-progress area's own point list, so adding or removing here edits that area
    /// directly.
    /// </summary>
    private List<GeoPoint> NewAreaPoints => mNewDbTraitArea.Area.Points;

    /// <summary>
    /// Stays null until the first mouse move while drawing; Render skips the preview until then.
    /// </summary>
    private GeoPoint mMouseCoords;

    public int InputPriority { get; }
    public int CursorPriority { get; }

    public WindowElementDbAreas(AsdexDisplayContext displayContext, AsdexWindow window, IAsdexWindowManager windowManager,
        IInputManager inputManager, IAsdexUndoManager undoManager) : base(displayContext, window, windowManager) {
        mInputManager = inputManager;
        mUndoManager = undoManager;
        mZCoord = -6;
        InputPriority = 6;
        CursorPriority = 6;
        // Subscribes in the display's event scope so command changes reach HandleEvent; Dispose
        // unregisters.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    /// <summary>
    /// Other command types leave the in-progress area untouched. An off area is a trait area with
    /// DataBlocksOff set.
    /// </summary>
    public void HandleEvent(AsdexCommandChanged e) {
        switch (e.NewCommand.Type) {
            case AsdexCommandType.DefineTraitArea:
                mNewDbTraitArea = new DataBlockTraitArea();
                break;
            case AsdexCommandType.DefineOffArea:
                mNewDbTraitArea = new DataBlockTraitArea();
                mNewDbTraitArea.Traits.DataBlocksOff = true;
                break;
        }
    }

    public bool HandleMouseDown(CRCMouseEventArgs e) {
        if (!mInputManager.Command.Type.ShowsDbAreas()) return false;

        // The middle button is reported unhandled so other sinks can use it.
        if (e.Button == MouseButton.Middle) return false;

        // user is drawing a polygon

        if (DrawingNewArea && mWindow.IsActiveWindow) {
            var pt = Engine.PointToGeoPoint(e.Location);

            if (e.Button == MouseButton.Left) {
                // Rejects the click if the new edge from the last vertex meets an earlier edge
                // anywhere except at that last vertex, which the adjoining edge always touches.
                // With fewer than two points the loop does not run.
                for (var i = 0; i < NewAreaPoints.Count - 1; i++) {
                    GeoCalc.FindIntersection(NewAreaPoints[^1], pt, NewAreaPoints[i], NewAreaPoints[i + 1],
                        out _, out var ix1, out var ix2, out _, out _);
                    if (ix1 && ix2 != NewAreaPoints[^1])
                        return true;
                }

                // A click inside a stored area is refused even for the first vertex. Once a
                // previous vertex exists, the new edge may not cross any stored area's edge
                // either.
                foreach (var area in WindowSettings.DataBlockTraitAreas.Select(a => a.Area)) {
                    if (area.Contains(pt))
                        return true;

                    if (NewAreaPoints.Count <= 0)
                        continue;

                    for (var i = 0; i < area.Points.Count - 1; i++) {
                        GeoCalc.FindIntersection(NewAreaPoints[^1], pt, area.Points[i], area.Points[i + 1],
                            out _, out var ix1, out _, out _, out _);
                        if (ix1)
                            return true;
                    }
                }

                NewAreaPoints.Add(pt);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }

            // A right click closes with the points already placed, without adding one. A left
            // click closes automatically once it has placed the 20th point.
            if (e.Button == MouseButton.Right || NewAreaPoints.Count == 20) {
                // Too few points discards the whole outline, but the drawing command stays active
                // so the user can start again.
                if (NewAreaPoints.Count < 3) {
                    NewAreaPoints.Clear();
                    mInputManager.ShowSystemResponse("BAD POLYGON,REDRAW POINT");
                    return true;
                }

                // Checks the closing edge from last to first vertex against every edge, ignoring
                // contacts at those two end vertices. On a crossing, the last two points are
                // dropped, keeping at least the first. For example, 5 points leave 3 and 3 points
                // leave 1.
                for (var i = 0; i < NewAreaPoints.Count - 1; i++) {
                    GeoCalc.FindIntersection(NewAreaPoints[^1], NewAreaPoints[0], NewAreaPoints[i],
                        NewAreaPoints[i + 1],
                        out _, out var ix1, out var ix2, out _, out _);
                    if (!ix1 ||
                        ix2 == NewAreaPoints[0] ||
                        ix2 == NewAreaPoints[^1])
                        continue;

                    NewAreaPoints.RemoveRange(int.Max(NewAreaPoints.Count - 2, 1),
                        int.Min(2, NewAreaPoints.Count - 1));
                    return true;
                }

                // Repeats the first point so the stored strip renders as a closed ring.
                NewAreaPoints.Add(NewAreaPoints[0]);

                // Rejects a polygon that encloses any vertex of a stored area. The removal also
                // takes off the closing copy. For example, a right click with 5 points becomes 6,
                // then 4. At 20 points, 21 becomes 19, and the extra left-button removal leaves
                // 18.
                if (WindowSettings.DataBlockTraitAreas.SelectMany(a => a.Area.Points).Any(p =>
                        mNewDbTraitArea.Area.Contains(p))) {
                    NewAreaPoints.RemoveRange(int.Max(NewAreaPoints.Count - 2, 1),
                        int.Min(2, NewAreaPoints.Count - 1));
                    if (e.Button == MouseButton.Left)
                        NewAreaPoints.RemoveAt(NewAreaPoints.Count - 1);

                    return true;
                }

                // Commits the area: it is stored, selected, the undo manager's stored setting is
                // cleared, and an edited event is published.
                WindowSettings.DataBlockTraitAreas.Add(mNewDbTraitArea);
                mDisplayContext.SelectedDbArea = mNewDbTraitArea;
                mUndoManager.ClearStoredSetting();
                EventBus.Publish(this, new DbTraitAreaEdited(mNewDbTraitArea, mWindow.Id, true), DisplaySettings.EventScope);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);

                // Off areas need no further input and return to the DbArea command, while trait
                // areas move on to choosing their traits.
                if (mInputManager.Command.Type == AsdexCommandType.DefineOffArea)
                    mInputManager.SetCommand(AsdexCommandType.DbArea);
                else
                    mInputManager.SetCommand(AsdexCommandType.DefineTraitAreaTraits);
            }

            // Every click while drawing in the active window is consumed, whatever the outcome.
            return true;
        }

        // The first containing area in list order wins. Areas with data blocks off can only be
        // picked for deletion.
        if (SelectingArea && mWindow.IsActiveWindow) {
            foreach (var dbTrait in WindowSettings.DataBlockTraitAreas) {
                if (!dbTrait.Area.Contains(Engine.PointToGeoPoint(e.Location))) continue;
                if (mInputManager.Command.Type != AsdexCommandType.DeleteOneDbArea && dbTrait.Traits.DataBlocksOff)
                    continue;

                mDisplayContext.SelectedDbArea = dbTrait;

                var c = mInputManager.Command.Type;
                if (c == AsdexCommandType.DeleteOneDbArea) {
                    mUndoManager.ClearStoredSetting();
                    // The deletion event is published before the area is removed from the
                    // settings.
                    EventBus.Publish(this, new DbAreasDeleted([dbTrait.Area]), DisplaySettings.EventScope);
                    WindowSettings.DataBlockTraitAreas.Remove(dbTrait);
                    mInputManager.SetCommand(AsdexCommandType.DbArea);
                } else {
                    mInputManager.SetCommand(AsdexCommandType.ModifyTraitAreaTraits);
                }

                return true;
            }

            // A click outside all areas is still consumed while selecting.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Always returns false, so other input sinks still receive mouse moves.
    /// </summary>
    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e) {
        if (!mInputManager.Command.Type.ShowsDbAreas()) return false;
        if (!DrawingNewArea) return false;
        
        mMouseCoords = Engine.PointToGeoPoint(e.Location);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        
        return false;
    }

    /// <summary>
    /// Requests the select cursor only when it is not already active. It returns true only over an
    /// area the current command could pick.
    /// </summary>
    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e) {
        if (!mInputManager.Command.Type.ShowsDbAreas()) return false;
        if (!mWindow.IsActiveWindow) return false;
        if (!SelectingArea) return false;

        foreach (var dbTrait in WindowSettings.DataBlockTraitAreas) {
            if (!dbTrait.Area.Contains(Engine.PointToGeoPoint(e.Location)))
                continue;
            if (mInputManager.Command.Type != AsdexCommandType.DeleteOneDbArea && dbTrait.Traits.DataBlocksOff)
                continue;

            if (mWindowManager.CurrentCursorType != CursorType.Select)
                EventBus.Publish(this, new AsdexCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Stored areas draw red when data blocks are off and lime otherwise.
    /// </summary>
    public void Render() {
        if (!mInputManager.Command.Type.ShowsDbAreas()) return;

        foreach (var trait in WindowSettings.DataBlockTraitAreas) {
            var color = trait.Traits.DataBlocksOff ? sColorDbOff : sColorTrait;
            Engine.RenderLineStrip(trait.Area.Points, mZCoord, color);
        }

        if (!DrawingNewArea) return;
        // The in-progress outline is shown only in the active window.
        if (mWindow.Id != mWindowManager.ActiveWindow.Id) return;
        if (mMouseCoords is null) return;

        // Appends the mouse position so the preview stretches a rubber-band edge from the last
        // vertex to the cursor.
        Engine.RenderLineStrip([..NewAreaPoints, mMouseCoords], mZCoord, sColorDraw);
    }

    /// <summary>
    /// Unregisters from the event bus once, then defers to the base class.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (mIsDisposed) return;

        if (disposing) {
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }
}
