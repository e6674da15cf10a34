/*
 * Contract for the object that owns the ASDEX windows. It exposes the main window, the active
 * window, the display engine, the display size, the scale factor and the cursor state. It takes
 * calls to add, delete, move, resize, focus and cycle windows, to convert screen points and to
 * store or recall bookmarks by index. Because it is IDisposable, its owner must dispose of it.
 */
using System;
using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

public interface IAsdexWindowManager : IDisposable
{
    Avalonia.Controls.Canvas CanvasControl { get; set; }
    AsdexWindow MainWindow { get; }

    /// <summary>
    /// Returns the window that the cursor is in, or the main window, depending on certain conditions.
    /// </summary>
    AsdexWindow ActiveWindow { get; }

    DisplayEngine MainEngine { get; }
    Size DisplaySize { get; }
    double ScaleFactor { get; }
    CursorType CurrentCursorType { get; }
    Cursor CurrentCursor { get; }
    ResizeOperation? CurrentResizeOperation { get; set; }

    void Initialize();
    void RenderWindows();
    void HandleDisplayResize(Size unscaledDisplaySize);
    void SetFocus();
    Point ScreenToDisplay(Point screenLocation);
    void SetActiveWindow(string windowId);
    void CycleActiveWindow();
    void AddWindow(AsdexWindowBounds bounds);
    void AddWindow(AsdexWindowSettings windowSettings);
    void DeleteWindow(string id);
    void DeleteAllInsets();
    void RepositionActiveWindow(Point location);
    void ResizeActiveWindow(Point location);
    /// <summary>
    /// These three return a bool for a proposed bounds or location, so callers can test it before
    /// calling AddWindow, RepositionActiveWindow or ResizeActiveWindow.
    /// </summary>
    bool ProposedWindowIsValid(AsdexWindowBounds bounds);
    bool ProposedActiveWindowMoveIsValid(Point location);
    bool ProposedActiveWindowResizeIsValid(Point location);
    Rectangle GetInflatedWindowBounds(AsdexWindowBounds windowBounds);
    void SetBookmark(int index);
    void RecallBookmark(int index);
    void Unload();
}
