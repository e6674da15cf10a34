/*
 * Lets the user draw, select and delete polygonal data-block areas on a map window, and draws the
 * stored ones. A command change creates a fresh area to fill. Left clicks then add points after
 * overlap checks, and a middle click or the twentieth point closes the polygon, stores it in the
 * window settings and switches the command. Mouse moves record the cursor for the rubber-band
 * line. Render draws stored areas red when data blocks are off, lime otherwise, and the unfinished
 * outline in white. Every handler does nothing while the current command does not show data-block
 * areas.
 */
using System;
using System.Drawing;
using Quamerio.Nas.Common;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using System.Linq;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Avalonia.Input;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.IInputManager;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;
public class WindowElementDbAreas : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    private static readonly Color sColorDbOff = Color.Red;
    private static readonly Color sColorTrait = Color.Lime;
    private static readonly Color sColorDraw = Color.White;

    /// <summary>
    /// Depth passed to every line strip this element draws.
    /// </summary>
    private readonly double mZCoord;
    private readonly IInputManager mInputManager;
    private readonly ISaabSaidUndoManager mUndoManager;

    /// <summary>
    /// Only HandleEvent creates this, so the drawing paths that read NewAreaPoints expect a
    /// DefineTraitArea or DefineOffArea command change to have arrived first.
    /// </summary>
    private DataBlockTraitArea mNewDbTraitArea;
    /// <summary>
    /// Stays null until the first mouse move while drawing; Render skips the rubber-band line until
    /// then.
    /// </summary>
    private GeoPoint mMouseCoords;

    private bool DrawingNewArea => mInputManager.Command.Type is SaabSaidCommandType.DefineOffArea or SaabSaidCommandType.DefineTraitArea;
    private bool SelectingArea => mInputManager.Command.Type is SaabSaidCommandType.ModifyTraitArea or SaabSaidCommandType.DeleteOneDbArea;

    private List<GeoPoint> NewAreaPoints => mNewDbTraitArea.Area.Points;

    public WindowElementDbAreas(SaabSaidDisplayContext displayContext, SaabSaidWindow window, ISaabSaidWindowManager windowManager, IInputManager inputManager, ISaabSaidUndoManager undoManager)
        : base(displayContext, window, windowManager)
    {
        mInputManager = inputManager;
        mUndoManager = undoManager;
        mZCoord = -6;
        InputPriority = 6;
        CursorPriority = 6;

        // This registration is what delivers SaabSaidCommandChanged to HandleEvent; Dispose undoes
        // it.
        EventBus.Register(this, DisplaySettings.EventScope);
    }

    public int InputPriority { get; }

    /// <summary>
    /// Choosing a drawing command replaces the area with a new empty one, so points of an
    /// unfinished polygon are dropped. Other command types leave the field unchanged.
    /// </summary>
    public void HandleEvent(SaabSaidCommandChanged e) 
    {
        switch (e.NewCommand.Type)
        {
            case SaabSaidCommandType.DefineTraitArea:
                mNewDbTraitArea = new DataBlockTraitArea();
                break;
            case SaabSaidCommandType.DefineOffArea:
                mNewDbTraitArea = new DataBlockTraitArea();
                mNewDbTraitArea.Traits.DataBlocksOff = true;
                break;
        }
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        var commandType = mInputManager.Command.Type;
        if (!commandType.ShowsDbAreas())
            return false;

        // Returning false leaves right clicks to other input sinks.
        if (e.Button == MouseButton.Right)
        {
            return false;
        }
        else if (DrawingNewArea && mWindow.IsActiveWindow)
        {
            var newGeoPoint = Engine.PointToGeoPoint(e.Location);

            if (e.Button == MouseButton.Left)
            {
                // if new point intersects with any polygons line segments then ignore
                for (var i = 0; i < NewAreaPoints.Count - 1; ++i)
                {
                    // Tests the proposed segment from the last point to the click against each
                    // edge already drawn. A hit exactly at the last point is allowed, because the
                    // adjacent edge always meets there. With points A, B, C and click D, segment
                    // C-D is tested against A-B and B-C; B-C touches only at C and passes.
                    GeoCalc.FindIntersection(NewAreaPoints[^1], newGeoPoint, NewAreaPoints[i], NewAreaPoints[i + 1], out var contains, out var intersects, out var pnt, out _, out _);
                    if (intersects && pnt != NewAreaPoints[^1])
                        return true;
                }

                // The click is swallowed without adding a point if it lies inside a stored area,
                // or if its segment crosses a stored edge.
                foreach (var poly in WindowSettings.DataBlockTraitAreas.Select(a => a.Area))
                {
                    if (poly.Contains(newGeoPoint))
                        return true;

                    // The first point has no segment yet, so only containment is checked.
                    if (NewAreaPoints.Count > 0)
                    {
                        for (var i = 0; i < poly.Points.Count - 1; ++i)
                        {
                            GeoCalc.FindIntersection(NewAreaPoints[^1], newGeoPoint, poly.Points[i], poly.Points[i + 1], out _, out var intersects, out _, out _, out _);
                            if (intersects)
                                return true;
                        }
                    }
                }

                // line did not collide with any polygon so we can add it to our display list
                NewAreaPoints.Add(newGeoPoint);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
            }

            // Because the count check follows the add, the twentieth left click closes the polygon
            // at once. A middle click closes it without adding a point.
            if (e.Button == MouseButton.Middle || NewAreaPoints.Count == 20)
            {
                // Fewer than three points cannot enclose anything, so the whole drawing is
                // discarded.
                if (NewAreaPoints.Count < 3)
                {
                    NewAreaPoints.Clear();
                    mInputManager.ShowSystemResponse("BAD POLYGON,REDRAW POINT");
                    return true;
                }

                for (int i = 0; i < NewAreaPoints.Count - 1; ++i)
                {
                    // Tests the closing edge from the last point back to the first against every
                    // edge, allowing contact at those two end vertices.
                    GeoCalc.FindIntersection(NewAreaPoints[^1], NewAreaPoints[0], NewAreaPoints[i], NewAreaPoints[i + 1], out _, out var intersects, out var pnt, out _, out _);
                    if (intersects && pnt != NewAreaPoints[0] && pnt != NewAreaPoints[^1])
                    {
                        // Drops the last one or two points and keeps drawing. With 5 points it
                        // removes indexes 3 and 4, leaving 3. The Max and Min bounds always keep
                        // the first point.
                        NewAreaPoints.RemoveRange(Math.Max(NewAreaPoints.Count - 2, 1), Math.Min(2, NewAreaPoints.Count - 1));
                        return true;
                    }
                }

                // Repeating the first point closes the ring, so RenderLineStrip draws the closing
                // edge and Contains sees a closed polygon.
                NewAreaPoints.Add(NewAreaPoints[0]);

                // if new polygon encloses current polygons then ignore
                if (WindowSettings.DataBlockTraitAreas.SelectMany(a => a.Area.Points).Any(p => mNewDbTraitArea.Area.Contains(p)))
                {
                    // Removes the closing point and the point before it. A left click means the
                    // twentieth point triggered closing, so one more is removed. For example, 20
                    // points plus the closing point makes 21, and 18 remain.
                    NewAreaPoints.RemoveRange(Math.Max(NewAreaPoints.Count - 2, 1), Math.Min(2, NewAreaPoints.Count - 1));
                    if (e.Button == MouseButton.Left)
                        NewAreaPoints.RemoveAt(NewAreaPoints.Count - 1);
                    
                    return true;
                }

                WindowSettings.DataBlockTraitAreas.Add(mNewDbTraitArea);
                mDisplayContext.SelectedDbArea = mNewDbTraitArea;
                mUndoManager.ClearStoredSetting();
                EventBus.Publish(this, new SaabSaidDbTraitAreaEdited(mNewDbTraitArea, mWindow.Id, true), DisplaySettings.EventScope);
                EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
                // An off area needs no traits and goes back to DbArea; a trait area goes on to
                // trait entry.
                if (mInputManager.Command.Type == SaabSaidCommandType.DefineOffArea)
                    mInputManager.SetCommand(SaabSaidCommandType.DbArea);
                else
                    mInputManager.SetCommand(SaabSaidCommandType.DefineTraitAreaTraits);
            }

            // Every click while drawing in the active window is consumed, even a rejected one.
            return true;
        }
        else if (SelectingArea && mWindow.IsActiveWindow)
        {
            // The first area containing the click wins. ModifyTraitArea skips areas whose data
            // blocks are off.
            foreach (var dbarea in WindowSettings.DataBlockTraitAreas)
            {
                if (dbarea.Area.Contains(Engine.PointToGeoPoint(e.Location)))
                {
                    if (mInputManager.Command.Type == SaabSaidCommandType.DeleteOneDbArea || !dbarea.Traits.DataBlocksOff)
                    {
                        mDisplayContext.SelectedDbArea = dbarea;
                        if (mInputManager.Command.Type == SaabSaidCommandType.DeleteOneDbArea)
                        {
                            mUndoManager.ClearStoredSetting();
                            // The deleted event goes out before removal. The return straight after
                            // Remove stops the foreach from going on over the changed list, which
                            // would throw.
                            EventBus.Publish(this, new SaabSaidDbAreasDeleted(dbarea.Area), DisplaySettings.EventScope);
                            WindowSettings.DataBlockTraitAreas.Remove(dbarea);
                            mInputManager.SetCommand(SaabSaidCommandType.DbArea);
                        }
                        else
                        {
                            mInputManager.SetCommand(SaabSaidCommandType.ModifyTraitAreaTraits);
                        }
                        return true;
                    }
                }
            }
            // Clicks that miss every area are still consumed in selection mode.
            return true;
        }
        return false;
    } 

    /// <summary>
    /// Implemented explicitly because ICursorChanger declares the same method. Returning false lets
    /// other sinks see the move.
    /// </summary>
    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        var commandType = mInputManager.Command.Type;
        if (!commandType.ShowsDbAreas())
            return false;

        if (!DrawingNewArea)
            return false;

        mMouseCoords = Engine.PointToGeoPoint(e.Location);
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return false;
    }

    public int CursorPriority { get; }

    /// <summary>
    /// Uses the same selection filter as mouse-down, so the Select cursor appears only over areas a
    /// click would act on. It asks for the change only when the cursor differs.
    /// </summary>
    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        var commandType = mInputManager.Command.Type;
        if (!commandType.ShowsDbAreas() || !mWindow.IsActiveWindow)
            return false;

        if (SelectingArea)
        {
            foreach (var dpArea in WindowSettings.DataBlockTraitAreas)
            {
                if (dpArea.Area.Contains(Engine.PointToGeoPoint(e.Location)))
                {
                    if (mInputManager.Command.Type == SaabSaidCommandType.DeleteOneDbArea || !dpArea.Traits.DataBlocksOff)
                    {
                        if (mWindowManager.CurrentCursorType != CursorType.Select)
                            EventBus.Publish(this, new SaabSaidCursorChangeRequested(CursorType.Select), DisplaySettings.EventScope);
                        
                        return true;
                    }
                }
            }
            return false;
        }
        return false;
    }

    public void Render()
    {
        var commandType = mInputManager.Command.Type;
        if (!commandType.ShowsDbAreas())
            return;

        // Stored areas are closed rings, so each strip draws a full outline.
        foreach (var dParea in WindowSettings.DataBlockTraitAreas)
        {
            Color col = dParea.Traits.DataBlocksOff ? sColorDbOff : sColorTrait;

            Engine.RenderLineStrip(dParea.Area.Points, mZCoord, col, 1);
        }

        // rendering the new area being drawn
        if (DrawingNewArea && mWindow.Id == mWindowManager.ActiveWindow.Id && mMouseCoords != null)
        {
            // line from last point to current mouse position
            Engine.RenderLineStrip(NewAreaPoints.Concat([mMouseCoords]).ToList(), mZCoord, sColorDraw, 1);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Guards against repeated disposal; the bus is unregistered only on a managed dispose.
        if (mIsDisposed) return;

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }
}
