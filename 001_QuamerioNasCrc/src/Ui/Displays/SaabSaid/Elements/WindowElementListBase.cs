/*
 * Base for list-style window elements. By default its mouse handlers decline every event so other
 * sinks receive them. While the current command is a list reposition, each mouse move requests a
 * redraw, and Render draws a cyan outline of the fixed reposition size at the last display
 * position of the cursor. Derived elements draw their own content and then call the base Render to
 * add that outline.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using static Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands.SaabSaidCommandTypeExtensions;
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public abstract class WindowElementListBase : WindowElement, IInputSink, IDisplayElement
{
    /// <summary>
    /// Outline color for the box shown while a list is being moved.
    /// </summary>
    protected static readonly Color sColorMoveBorder = Color.Cyan;

    protected IInputManager mInputManager;
    /// <summary>
    /// Depth used for drawing; derived elements offset from it, as the preview area does with +0.1.
    /// </summary>
    protected double mZCoord;

    // needs to be saved so it can stay after the mouse disappears
    private Point? mMouseLocation;

    protected WindowElementListBase(SaabSaidDisplayContext displayContext, SaabSaidWindow window,
        IInputManager inputManager, ISaabSaidWindowManager windowManager) : base(
        displayContext, window, windowManager)
    {
        mInputManager = inputManager;
        mZCoord = -2;

        // The priority is fixed at 2 for every list element and is exposed read-only.
        InputPriority = 2;
    }

    public int InputPriority { get; }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e)
    {
        return false;
    }

    public virtual bool HandleMouseUp(CRCMouseEventArgs e)
    {
        return false;
    }

    /// <summary>
    /// Returns false even after requesting a redraw, so the move still reaches other sinks.
    /// </summary>
    public virtual bool HandleMouseMove(CRCMouseEventArgs e)
    {
        // redraws each time the mouse moves while a window is moving
        if (mInputManager.Command.Type.IsListRpos())
        {
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        return false;
    }

    public virtual void Render()
    {
        if (!mDisplayContext.CursorOverDcb)
        {
            // The location is refreshed only while the cursor is off the bar. Over the bar, the
            // box stays at its last position on the display.
            mMouseLocation = mWindowManager.ScreenToDisplay(GCursor.Position);
        }

        // this is the move list box
        if (mInputManager.Command.Type.IsListRpos() && mMouseLocation != null)
        {
            // Draws the box only once a location has been recorded; until then mMouseLocation is
            // null and nothing is drawn.
            Engine.RenderQuad(
                new RectangleF(mMouseLocation.Value, SaabSaidDisplayContext.LIST_REPOSITION_SIZE),
                mZCoord, default, sColorMoveBorder);
        }
    }
}
