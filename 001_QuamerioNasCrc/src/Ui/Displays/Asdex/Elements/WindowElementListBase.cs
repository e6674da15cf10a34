/*
 * Base for list elements: it tracks the mouse position and, while the input command is a list
 * reposition, draws a cyan outline of the reposition size at the cursor. Mouse moves during a
 * reposition request redraws.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

public abstract class WindowElementListBase : WindowElement, IInputSink, IDisplayElement
{
    protected static readonly Color sColorMoveBorder = Color.Cyan;
    protected IInputManager mInputManager;
    protected double mZCoord;
    private Point? mMouseLocation;

    protected WindowElementListBase(AsdexDisplayContext displayContext, AsdexWindow window,
        IInputManager inputManager, IAsdexWindowManager windowManager) : base(displayContext, window, windowManager)
    {
        mInputManager = inputManager;
        // Depth passed to RenderQuad for the reposition outline.
        mZCoord = -2;
        InputPriority = 2;
    }

    public int InputPriority { get; }

    /// <summary>
    /// The default handlers return false, so mouse events pass on to other sinks.
    /// </summary>
    public virtual bool HandleMouseDown(CRCMouseEventArgs e) => false;

    public virtual bool HandleMouseUp(CRCMouseEventArgs e) => false;

    public virtual bool HandleMouseMove(CRCMouseEventArgs e)
    {
        mMouseLocation = e.Location;
        if (mInputManager.Command.Type.IsListRpos())
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return false;
    }

    public virtual void Render()
    {
        // While the cursor is over the control bar, the last position seen by HandleMouseMove is
        // kept instead.
        if (!mDisplayContext.CursorOverDcb)
            mMouseLocation = mWindowManager.ScreenToDisplay(GCursor.Position);

        if (mInputManager.Command.Type.IsListRpos() && mMouseLocation != null)
            Engine.RenderQuad(
                new RectangleF(mMouseLocation.Value, AsdexDisplayContext.LIST_REPOSITION_SIZE),
                mZCoord, default, sColorMoveBorder);
    }
}
