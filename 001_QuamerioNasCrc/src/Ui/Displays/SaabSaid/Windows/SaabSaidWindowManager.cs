/*
 * Owns the display's rendering windows: the first in the list is the main window and the rest are
 * insets. It keeps them in step with the current preference set's window settings. Initialize
 * builds one window per saved setting, and later adds, deletes, moves and resizes update the live
 * list. Bookmarks save and restore the main window's center, range and rotation. Proposed
 * placements are checked for overlap against inflated inset rectangles before callers apply them.
 * The constructor loads the cursor files once, and cursor change requests apply the chosen cursor
 * to every window.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using Avalonia.Controls;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.PrefSets;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public class SaabSaidWindowManager : ISaabSaidWindowManager, IDisposable
{
    public Canvas CanvasControl { get; set; }

    /// <summary>
    /// MainWindow is the first list entry, so list order matters. Initialize passes isMainWindow
    /// true only while the list is empty, and DeleteAllInsets skips index 0.
    /// </summary>
    public SaabSaidWindow MainWindow => mWindows.FirstOrDefault();
    public SaabSaidWindow ActiveWindow { get; set; }
    public SaabSaidWindowSettings ActiveWindowSettings => ActiveWindow.Settings;
    /// <summary>
    /// Screen size of the main window, which every bounds calculation here uses. With ScaleFactor
    /// fixed at 1, scaled and unscaled coordinates are the same.
    /// </summary>
    public Size DisplaySize => MainWindow.Size;
    public double ScaleFactor => 1;
    public CursorType CurrentCursorType { get; private set; }
    public Avalonia.Input.Cursor CurrentCursor => mCursors[CurrentCursorType];
    public ResizeOperation? CurrentResizeOperation { get; set; }

    private SaabSaidDisplaySettings DisplaySettings => mDisplayContext.Settings;
    private PrefSet CurrentPrefSet => DisplaySettings.CurrentPrefSet;
    private readonly SaabSaidDisplayContext mDisplayContext;
    private readonly ISaabSaidWindowFactory mWindowFactory;
    private readonly List<SaabSaidWindow> mWindows = new();
    private readonly Dictionary<CursorType, Avalonia.Input.Cursor> mCursors = new();
    private DisplayEngine MainEngine => MainWindow.Engine;

    public SaabSaidWindowManager(
        SaabSaidDisplayContext displayContext,
        ISaabSaidWindowFactory windowFactory)
    {
        mDisplayContext = displayContext;
        mWindowFactory = windowFactory;

        EventBus.Register(this, mDisplayContext.EventScope);

        // Each cursor file is read here. A missing file makes FileStream throw, and the
        // constructor fails.
        mCursors.Add(CursorType.Scope, CreateCursor("SaabSaid.cur"));
        mCursors.Add(CursorType.Dcb, CreateCursor("SaabSaidDcb.cur"));
        mCursors.Add(CursorType.Captured, CreateCursor("SaabSaidCaptured.cur"));
        mCursors.Add(CursorType.Select, CreateCursor("SaabSaidSelect.cur"));
        mCursors.Add(CursorType.Move, CreateCursor("SaabSaidMove.cur"));
        mCursors.Add(CursorType.UpDown, CreateCursor("SaabSaidUpDown.cur"));
        mCursors.Add(CursorType.LeftRight, CreateCursor("SaabSaidLeftRight.cur"));
    }

    public void Initialize()
    {
        // The order of the saved settings decides which window becomes the main one.
        CurrentPrefSet.Windows.ForEach(w =>
        {
            // mUnscaledDisplaySize is still the default 0x0 unless HandleDisplayResize has already
            // run.
            mWindows.Add(mWindowFactory.CreateWindow(w, mUnscaledDisplaySize, mWindows.Count == 0));
        });

        // Needs at least one saved window; with none, MainWindow is null and reading its Id
        // throws.
        SetActiveWindow(MainWindow.Id);
    }

    public void HandleEvent(DisplayUpdateRequested a)
    {
    }

    public void HandleEvent(SaabSaidCursorChangeRequested evt)
    {
        CurrentCursorType = evt.CursorType;

        mWindows.ForEach(w =>
        {
            // The dictionary indexer throws KeyNotFoundException for a cursor type not loaded in
            // the constructor.
            w.SetCursor(mCursors[evt.CursorType]);
        });
    }

    public void HandleEvent(DisplaySettingsChanged a)
    {
    }

    public void SetBookmark(int index)
    {
        SaabSaidDisplayBookmark bookmark = new(index, MainWindow.Settings.Center, MainWindow.Settings.Range,
            MainWindow.Settings.Rotation);

        // Removing first keeps at most one bookmark per index, so saving to an index that is taken
        // overwrites it.
        DisplaySettings.Bookmarks.RemoveAll(b => b.Index == bookmark.Index);
        DisplaySettings.Bookmarks.Add(bookmark);
    }

    public void RecallBookmark(int index)
    {
        SaabSaidDisplayBookmark bookmark = DisplaySettings.Bookmarks.Find(b => b.Index == index);

        if (bookmark is null)
            return;

        // Restores onto the main window's settings only; inset windows keep their view.
        MainEngine?.SetCenter(MainWindow.Settings, bookmark.Center);
        MainEngine?.SetRange(MainWindow.Settings, bookmark.Range);
        MainEngine?.SetRotation(MainWindow.Settings, bookmark.Rotation);
    }

    public void RenderWindows()
    {
        mWindows.ForEach(w =>
        {
            w.Render();
        });
    }

    public void HandleDisplayResize(Size unscaledDisplaySize)
    {
        // Stored so that windows created later receive the current size.
        mUnscaledDisplaySize = unscaledDisplaySize;

        mWindows.ForEach(w =>
        {
            w.HandleDisplayResize(unscaledDisplaySize);
        });
    }

    public void SetFocus()
    {
        MainWindow?.SetFocus();
    }

    /// <inheritdoc />
    public Point ScreenToDisplay(Point screenLocation)
    {
        return MainEngine.PointToClient(screenLocation);
    }

    public void SetActiveWindow(string windowId)
    {
        ActiveWindow = mWindows.First(w => w.Id == windowId);
    }

    public void CycleActiveWindow()
    {
        int currentIndex = mWindows.IndexOf(ActiveWindow);
        // Pre-increment, then wrap: index 2 of 3 becomes 0. If ActiveWindow is not in the list,
        // IndexOf gives -1 and the search starts at 0.
        int nextIndex = ++currentIndex % mWindows.Count;
        SaabSaidWindow nextWindow = mWindows[nextIndex];

        // Skips hidden windows and stops on the active one again if every other window is hidden.
        // For example, with [main, hidden A, B] and main active, the result is B.
        while (nextWindow.Id != ActiveWindow.Id && nextWindow.Settings.IsHidden)
        {
            nextIndex++;
            nextIndex %= mWindows.Count;
            nextWindow = mWindows[nextIndex];
        }

        ActiveWindow = mWindows[nextIndex];
    }

    public void AddWindow(SaabSaidWindowBounds bounds)
    {
        Rectangle displayBounds = bounds.GetDisplayBounds(DisplaySize, ScaleFactor);
        // The center of the proposed rectangle in main-window pixels is mapped to a geographic
        // point, so the new inset is centred on what the main window shows under it.
        Point windowPoint = new(displayBounds.Location.X + displayBounds.Size.Width / 2, displayBounds.Location.Y + displayBounds.Size.Height / 2);
        GeoPoint center = MainEngine.PointToGeoPoint(windowPoint);
        SaabSaidWindowSettings windowSettings = new(bounds, center, MainWindow.Settings);

        // Unlike the settings overload, this overload also records the window in the preference
        // set.
        CurrentPrefSet.Windows.Add(windowSettings);

        SaabSaidWindow window = mWindowFactory.CreateWindow(windowSettings, mUnscaledDisplaySize, isMainWindow: false);

        mWindows.Add(window);
    }

    public void AddWindow(SaabSaidWindowSettings windowSettings)
    {
        mWindows.Add(mWindowFactory.CreateWindow(windowSettings, mUnscaledDisplaySize, isMainWindow: false));
    }

    public void DeleteWindow(string id)
    {
        if (id == MainWindow.Id)
            throw new ApplicationException("Cannot delete the main window");

        // The active window is reset first, so ActiveWindow never refers to the window about to be
        // disposed.
        ActiveWindow = MainWindow;

        CurrentPrefSet.Windows.RemoveAll(w => w.Id == id);
        mDisplayContext.CursorOverDcbButton.Remove(id);

        // If no window has this id, First throws after the preference set and the cursor entry
        // have already been changed.
        mWindows.First(w => w.Id == id).Dispose();
        mWindows.RemoveAll(w => w.Id == id);

        MainWindow.SetFocus();
    }

    public void DeleteAllInsets()
    {
        // ToList takes a snapshot because DeleteWindow removes from mWindows, and changing a List
        // during its own ForEach throws.
        mWindows.Skip(1).ToList().ForEach(w => DeleteWindow(w.Id));
    }

    public void RepositionActiveWindow(Point location)
    {
        if (ActiveWindow.IsMainWindow)
            throw new ApplicationException("Cannot reposition the main window");

        ActiveWindowSettings.Bounds.Move(location, DisplaySize, ScaleFactor);
        ActiveWindow.Reposition(mUnscaledDisplaySize);
    }

    public void ResizeActiveWindow(Point location)
    {
        Rectangle originalBounds = ActiveWindowSettings.Bounds.GetDisplayBounds(DisplaySize, ScaleFactor);

        // Nullable.Value throws InvalidOperationException if no resize operation is set. The
        // original bounds are read before Resize replaces them.
        ActiveWindowSettings.Bounds.Resize(location, CurrentResizeOperation!.Value, DisplaySize, ScaleFactor);

        Rectangle bounds = ActiveWindowSettings.Bounds.GetDisplayBounds(DisplaySize, ScaleFactor);
        // The point is in the window's own coordinates. In the positive case it is half the new
        // size. Otherwise, the formula gives the new centre when the left or top edge moved by the
        // size change. For example, width 200 grown to 300 by its left edge gives x = 100 - 50 =
        // 50, the midpoint of -100..200.
        Point windowPoint = CurrentResizeOperation.Value.IsPositiveDirection()
            ? new Point(bounds.Size.Width / 2, bounds.Size.Height / 2)
            : new Point(
                originalBounds.Size.Width / 2 - (bounds.Width - originalBounds.Size.Width) / 2,
                originalBounds.Size.Height / 2 - (bounds.Height - originalBounds.Size.Height) / 2
            );

        GeoPoint center = ActiveWindow.Engine.PointToGeoPoint(windowPoint);

        // The new centre is set before Reposition applies the changed bounds.
        ActiveWindow.Engine.SetCenter(ActiveWindowSettings, center);
        ActiveWindow.Reposition(mUnscaledDisplaySize);
    }

    public bool ProposedWindowIsValid(SaabSaidWindowBounds bounds)
    {
        // Each rectangle grows 4 pixels per side, and IntersectsWith needs a strict overlap. A
        // proposal is therefore valid only if it stays at least 8 pixels from every inset; a gap
        // of 7 fails. The main window is excluded, but the active window is not.
        return !CurrentPrefSet.Windows.Exists(w =>
            w.Id != MainWindow.Id && GetInflatedWindowBounds(w.Bounds).IntersectsWith(GetInflatedWindowBounds(bounds)));
    }

    public bool ProposedActiveWindowMoveIsValid(Point location)
    {
        SaabSaidWindowBounds proposedBounds = new(ActiveWindowSettings.Bounds);
        proposedBounds.Move(location, DisplaySize, ScaleFactor);

        // Excludes the active window as well, so the proposal is not compared with the window's
        // own current position. The copy leaves the real bounds unchanged.
        return !CurrentPrefSet.Windows.Where(w => w.Id != ActiveWindow.Id && w.Id != MainWindow.Id)
            .Any(w => GetInflatedWindowBounds(w.Bounds).IntersectsWith(GetInflatedWindowBounds(proposedBounds)));
    }

    public bool ProposedActiveWindowResizeIsValid(Point location)
    {
        SaabSaidWindowBounds proposedBounds = new(ActiveWindowSettings.Bounds);
        proposedBounds.Resize(location, CurrentResizeOperation!.Value, DisplaySize, ScaleFactor);

        return !CurrentPrefSet.Windows.Where(w => w.Id != ActiveWindow.Id && w.Id != MainWindow.Id)
            .Any(w => GetInflatedWindowBounds(w.Bounds).IntersectsWith(GetInflatedWindowBounds(proposedBounds)));
    }

    private void FrameTimer_Tick(object sender, EventArgs e)
    {
    }

    public Rectangle GetInflatedWindowBounds(SaabSaidWindowBounds windowBounds)
    {
        const int inflationAmount = 4;
        // Uses the unscaled bounds from GetBounds, which equal screen bounds while ScaleFactor is
        // 1.
        Rectangle bounds = windowBounds.GetBounds(DisplaySize, ScaleFactor);

        return new Rectangle(
            bounds.Location.X - inflationAmount,
            bounds.Location.Y - inflationAmount,
            bounds.Width + inflationAmount * 2,
            bounds.Height + inflationAmount * 2
        );
    }

    public void Unload()
    {
        // Dispose all windows
        mWindows.ForEach(w =>
        {
            w.Dispose();
        });

        // After clearing, MainWindow is null until windows are added again.
        mWindows.Clear();
    }

    private bool mIsDisposed;
    private Size mUnscaledDisplaySize;

    protected virtual void Dispose(bool disposing)
    {
        // The mIsDisposed guard makes repeated Dispose calls do nothing.
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);
            Unload();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private const int FRAME_INTERVAL = 100;

    private static Avalonia.Input.Cursor CreateCursor(string name)
    {
        string path = Path.Combine(PathProvider.CursorsFolderPath, name);
        byte[] cursorData;

        using (FileStream stream = new(path, FileMode.Open, FileAccess.Read))
        {
            int length = (int)stream.Length;
            cursorData = new byte[length];
            stream.Read(cursorData, 0, length);
        }

        uint[] hotSpot = new uint[2];

        using (MemoryStream mem = new(cursorData))
        using (BinaryReader reader = new(mem))
        {
            // Skips the first ten bytes, five 16-bit values, of the .cur header. The next two
            // little-endian reads are then the first image entry's hotspot X and Y.
            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt16();
            reader.ReadUInt16();

            for (int i = 0; i < 2; i++)
                hotSpot[i] = reader.ReadUInt16();
        }

        // The bitmap is loaded again from the same path, and the hotspot read above sets the
        // cursor's click point.
        return new Avalonia.Input.Cursor(new Avalonia.Media.Imaging.Bitmap(path), new Avalonia.PixelPoint((int)hotSpot[0], (int)hotSpot[1]));
    }
}
