/*
 * Creates, tracks and removes the ASDE-X display's windows and keeps the current preference set's
 * window list in step with them. Initialize must run first: it builds one window per saved
 * setting, with only the first marked as main, and makes that window active. MainWindow,
 * MainEngine and DisplaySize all read the first list entry, so they throw before then. Insets are
 * moved and resized through their settings' bounds, and the Proposed methods test a change against
 * the other insets, each padded by a spacing margin, before it is made. The same cached cursor is
 * shared across all windows, and session bookmarks hold the main window's view by index.
 */
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

/// <summary>
/// Keeps the display's windows: the first is the main window, the insets follow in the order they
/// were made. Bookmarks hold the main window's view for the session.
/// </summary>
public class AsdexWindowManager : IAsdexWindowManager
{
    /// <summary>
    /// Added to every side of each inset before overlap tests, so two insets must stay at least 8
    /// pixels, twice this value, apart. With edges that only touch, IntersectsWith is false.
    /// </summary>
    private const int WINDOW_SPACING = 4;

    /// <summary>
    /// GetCursor reads this table with the indexer, so a cursor type missing here throws
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<CursorType, StandardCursorType> sCursorTypes = new()
    {
        [CursorType.Scope] = StandardCursorType.Cross,
        [CursorType.Dcb] = StandardCursorType.Arrow,
        [CursorType.Captured] = StandardCursorType.None,
        [CursorType.Select] = StandardCursorType.Hand,
        [CursorType.Move] = StandardCursorType.SizeAll,
        [CursorType.UpDown] = StandardCursorType.SizeNorthSouth,
        [CursorType.LeftRight] = StandardCursorType.SizeWestEast,
    };

    private readonly AsdexDisplayContext mDisplayContext;
    private readonly IAsdexWindowFactory mWindowFactory;
    private readonly List<AsdexWindow> mWindows = [];
    /// <summary>
    /// Keyed by the caller's index. Nothing here writes these to the preference set.
    /// </summary>
    private readonly Dictionary<int, (GeoPoint Center, double Range, double Rotation)> mBookmarks = [];
    /// <summary>
    /// Filled lazily by GetCursor with one Cursor object per type, which is then reused.
    /// </summary>
    private readonly Dictionary<CursorType, Cursor> mCursors = [];
    /// <summary>
    /// Windows created before any HandleDisplayResize call get the default empty size.
    /// </summary>
    private Size mUnscaledDisplaySize;
    private bool mIsDisposed;

    public AsdexWindowManager(AsdexDisplayContext displayContext, IAsdexWindowFactory windowFactory)
    {
        mDisplayContext = displayContext;
        mWindowFactory = windowFactory;
        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public Avalonia.Controls.Canvas CanvasControl { get; set; } = null!;
    public AsdexWindow MainWindow => mWindows[0];
    public AsdexWindow ActiveWindow { get; private set; } = null!;
    public DisplayEngine MainEngine => MainWindow.Engine!;
    public Size DisplaySize => MainWindow.Size;
    /// <summary>
    /// Always 1, so bounds conversions in this class apply no scaling.
    /// </summary>
    public double ScaleFactor => 1;
    public CursorType CurrentCursorType { get; private set; }
    public Cursor CurrentCursor => GetCursor(CurrentCursorType);
    public ResizeOperation? CurrentResizeOperation { get; set; }

    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    private AsdexWindowSettings ActiveSettings => ActiveWindow.Settings;

    public void Initialize()
    {
        foreach (var settings in CurrentPrefSet.Windows)
        {
            // Count is 0 only for the first setting, which makes it the main window.
            mWindows.Add(mWindowFactory.CreateWindow(settings, mUnscaledDisplaySize, mWindows.Count == 0));
        }

        ActiveWindow = MainWindow;
    }

    public void HandleEvent(AsdexCursorChangeRequested evt)
    {
        CurrentCursorType = evt.CursorType;
        // Every window receives the same cached Cursor object.
        mWindows.ForEach(w => w.SetCursor(CurrentCursor));
    }

    /// <summary>
    /// Rendering iterates over a copy of the list, so if a window is added or removed during a
    /// render, the enumeration does not throw.
    /// </summary>
    public void RenderWindows() => mWindows.ToList().ForEach(w => w.Render());

    public void HandleDisplayResize(Size unscaledDisplaySize)
    {
        // The size is stored so that windows created later start at the current display size.
        mUnscaledDisplaySize = unscaledDisplaySize;
        mWindows.ForEach(w => w.HandleDisplayResize(unscaledDisplaySize));
    }

    /// <summary>
    /// Does nothing when no window exists yet.
    /// </summary>
    public void SetFocus() => mWindows.FirstOrDefault()?.SetFocus();

    /// <summary>
    /// Results are in the main engine's client coordinates.
    /// </summary>
    public Point ScreenToDisplay(Point screenLocation) => MainEngine.PointToClient(screenLocation);

    /// <summary>
    /// First throws when no window has this id.
    /// </summary>
    public void SetActiveWindow(string windowId) => ActiveWindow = mWindows.First(w => w.Id == windowId);

    /// <summary>
    /// Steps to the next window that is shown, wrapping round to the main window.
    /// </summary>
    public void CycleActiveWindow()
    {
        // Starting the offset at 1 leaves the current window for last. With 3 windows and index 2,
        // the order tried is 0, then 1, then 2. If all of them are hidden, ActiveWindow stays as
        // it is.
        var index = mWindows.IndexOf(ActiveWindow);
        for (var i = 1; i <= mWindows.Count; i++)
        {
            var next = mWindows[(index + i) % mWindows.Count];
            if (!next.Settings.IsHidden)
            {
                ActiveWindow = next;
                return;
            }
        }
    }

    /// <summary>
    /// A new inset takes the main window's settings, centred on the point under its middle.
    /// </summary>
    public void AddWindow(AsdexWindowBounds bounds)
    {
        var rect = bounds.GetDisplayBounds(DisplaySize, ScaleFactor);
        // The middle of the new bounds is turned into a map position by the main engine. For
        // example, bounds at (100, 50) sized 200 by 100 give the point (200, 100).
        var center = MainEngine.PointToGeoPoint(new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2));
        var settings = new AsdexWindowSettings(bounds, center, MainWindow.Settings);
        // The settings are saved into the preference set before the window is built, and overlap
        // checks read that list, so later checks see this inset.
        CurrentPrefSet.Windows.Add(settings);
        AddWindow(settings);
    }

    /// <summary>
    /// Unlike the bounds overload, this adds no entry to the preference set.
    /// </summary>
    public void AddWindow(AsdexWindowSettings windowSettings) =>
        mWindows.Add(mWindowFactory.CreateWindow(windowSettings, mUnscaledDisplaySize, false));

    public void DeleteWindow(string id)
    {
        if (id == MainWindow.Id)
        {
            throw new ApplicationException("The main window cannot be deleted.");
        }

        // Throws when no window has this id.
        var window = mWindows.First(w => w.Id == id);
        // Switching to the main window before removal keeps ActiveWindow off a disposed window.
        // The saved settings and the DCB-hover entry for the id are dropped next.
        ActiveWindow = MainWindow;
        CurrentPrefSet.Windows.RemoveAll(w => w.Id == id);
        mDisplayContext.CursorOverDcbButton.Remove(id);
        mWindows.Remove(window);
        window.Dispose();
        MainWindow.SetFocus();
    }

    /// <summary>
    /// Skip(1) spares the main window. ToList takes a copy first because DeleteWindow removes from
    /// mWindows during the loop.
    /// </summary>
    public void DeleteAllInsets() => mWindows.Skip(1).ToList().ForEach(w => DeleteWindow(w.Id));

    public void RepositionActiveWindow(Point location)
    {
        if (ActiveWindow.IsMainWindow)
        {
            throw new ApplicationException("The main window cannot be moved.");
        }

        // The settings' bounds change first, and Reposition then applies them at the current
        // display size.
        ActiveSettings.Bounds.Move(location, DisplaySize, ScaleFactor);
        ActiveWindow.Reposition(mUnscaledDisplaySize);
    }

    /// <summary>
    /// The map stays where it was on screen: the new centre is the point of the old view under the
    /// middle of the new bounds (given in the inset's own coordinates).
    /// </summary>
    public void ResizeActiveWindow(Point location)
    {
        var before = ActiveSettings.Bounds.GetDisplayBounds(DisplaySize, ScaleFactor);
        // Throws InvalidOperationException when no resize operation is set.
        ActiveSettings.Bounds.Resize(location, CurrentResizeOperation!.Value, DisplaySize, ScaleFactor);
        var after = ActiveSettings.Bounds.GetDisplayBounds(DisplaySize, ScaleFactor);

        // For example, dragging the left edge from x 100 to x 80 while the width grows from 200 to
        // 220 gives a middle x of 80 - 100 + 110 = 90 in the old inset's coordinates.
        var middle = new Point(after.X - before.X + after.Width / 2, after.Y - before.Y + after.Height / 2);
        var engine = ActiveWindow.Engine!;
        engine.SetCenter(ActiveSettings, engine.PointToGeoPoint(middle));
        ActiveWindow.Reposition(mUnscaledDisplaySize);
    }

    /// <summary>
    /// A new window is checked against every inset.
    /// </summary>
    public bool ProposedWindowIsValid(AsdexWindowBounds bounds) => !OverlapsInset(bounds, null);

    public bool ProposedActiveWindowMoveIsValid(Point location)
    {
        // The check runs on a new bounds object built from the current ones. The active window's
        // own id is excluded, so its old position does not count as a collision.
        var proposed = new AsdexWindowBounds(ActiveSettings.Bounds);
        proposed.Move(location, DisplaySize, ScaleFactor);
        return !OverlapsInset(proposed, ActiveWindow.Id);
    }

    public bool ProposedActiveWindowResizeIsValid(Point location)
    {
        var proposed = new AsdexWindowBounds(ActiveSettings.Bounds);
        proposed.Resize(location, CurrentResizeOperation!.Value, DisplaySize, ScaleFactor);
        return !OverlapsInset(proposed, ActiveWindow.Id);
    }

    private bool OverlapsInset(AsdexWindowBounds bounds, string? exceptId)
    {
        var inflated = GetInflatedWindowBounds(bounds);
        // The main window is never compared, because insets lie over it.
        return CurrentPrefSet.Windows.Any(w => w.Id != MainWindow.Id && w.Id != exceptId
            && GetInflatedWindowBounds(w.Bounds).IntersectsWith(inflated));
    }

    public Rectangle GetInflatedWindowBounds(AsdexWindowBounds windowBounds)
    {
        var bounds = windowBounds.GetBounds(DisplaySize, ScaleFactor);
        // Rectangle is a struct, so inflating changes only this local value.
        bounds.Inflate(WINDOW_SPACING, WINDOW_SPACING);
        return bounds;
    }

    /// <summary>
    /// Overwrites any bookmark with the same index. Only the main window's view is kept.
    /// </summary>
    public void SetBookmark(int index) =>
        mBookmarks[index] = (MainWindow.Settings.Center, MainWindow.Settings.Range, MainWindow.Settings.Rotation);

    public void RecallBookmark(int index)
    {
        // An unknown index, or a main window without an engine, does nothing.
        if (!mBookmarks.TryGetValue(index, out var bookmark) || MainWindow.Engine is not { } engine)
        {
            return;
        }

        engine.SetCenter(MainWindow.Settings, bookmark.Center);
        engine.SetRange(MainWindow.Settings, bookmark.Range);
        engine.SetRotation(MainWindow.Settings, bookmark.Rotation);
    }

    public void Unload()
    {
        // After this the list is empty, and MainWindow throws until Initialize fills it again.
        mWindows.ForEach(w => w.Dispose());
        mWindows.Clear();
    }

    private Cursor GetCursor(CursorType type)
    {
        if (!mCursors.TryGetValue(type, out var cursor))
        {
            cursor = new Cursor(sCursorTypes[type]);
            mCursors[type] = cursor;
        }

        return cursor;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Leaves the bus before the windows are disposed through Unload.
            EventBus.Unregister(this);
            Unload();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
