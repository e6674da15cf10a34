/*
 * Contract for the SaabSaid window manager. It exposes the main window and the active one, scales
 * windows to the display size, moves, resizes, adds and deletes them, and reports the current
 * cursor. It has Initialize and Unload and is also IDisposable.
 */
using System;
using System.Drawing;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Microsoft.AspNetCore.SignalR.Client;
using Nito.AsyncEx;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Ui.Extensions;
using Timer = System.Timers.Timer;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public interface ISaabSaidWindowManager : IDisposable
{
    Canvas CanvasControl { get; set; }
    SaabSaidWindow MainWindow { get; }
    SaabSaidWindow ActiveWindow { get; }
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
    /// <summary>
    /// SaabSaidUndoManager calls this before reading ActiveWindow, so an undone change lands on the
    /// window it was stored for.
    /// </summary>
    void SetActiveWindow(string windowId);
    void CycleActiveWindow();
    /// <summary>
    /// There are two AddWindow overloads, one from bounds and one from existing settings; the undo
    /// manager uses the settings overload to bring back insets after a reset.
    /// </summary>
    void AddWindow(SaabSaidWindowBounds bounds);
    void AddWindow(SaabSaidWindowSettings windowSettings);
    void DeleteWindow(string id);
    /// <summary>
    /// The reset to defaults calls this only after the settings of every inset are in its snapshot.
    /// </summary>
    void DeleteAllInsets();
    void RepositionActiveWindow(Point location);
    void ResizeActiveWindow(Point location);
    /// <summary>
    /// These three checks return a bool, so a new window, a move or a resize can be tested before
    /// it is applied.
    /// </summary>
    bool ProposedWindowIsValid(SaabSaidWindowBounds bounds);
    bool ProposedActiveWindowMoveIsValid(Point location);
    bool ProposedActiveWindowResizeIsValid(Point location);
    Rectangle GetInflatedWindowBounds(SaabSaidWindowBounds windowBounds);
    void SetBookmark(int index);
    void RecallBookmark(int index);
    void Unload();
}
