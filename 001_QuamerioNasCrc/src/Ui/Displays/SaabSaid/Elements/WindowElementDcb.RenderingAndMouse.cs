/*
 * Lays out and draws the DCB button bar along one edge of the display, then handles hover, cursor
 * shape and presses over it. Render sizes the bar, shrinking the text until it fits, and places
 * the bar and its buttons. It stores mDcbBounds, mCurrentMenuBounds and each button's Bounds, and
 * the mouse handlers hit-test against these values. A render must therefore run before the
 * handlers can match anything. Hover state lives in the shared display context, keyed by window
 * id, and changes are announced on the event bus.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine.Utils;

#endregion

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public partial class WindowElementDcb : WindowElement, IDisplayElement, IInputSink, ICursorChanger
{
    public void Render()
    {
        var prevCurrentMenuBounds = mCurrentMenuBounds;
        var prevButtonSize = mButtonSize;
        // Clearing every button's bounds first leaves hidden buttons, and those of other menus,
        // with empty bounds, so the mouse handlers cannot hit a stale rectangle.
        GetAllDcbButtons().ForEach(b => { b.Bounds = default; });

        if (!DisplaySettings.ShowDcb)
        {
            Size = Size.Empty;
            return;
        }

        var textHeight = 3;

        CalculateSizes(textHeight);

        // if the number of rows is too small to fit the DCB, make the text smaller
        while (textHeight > 1 && (CurrentPrefSet.DcbPosition.IsHorizontal() ? DisplaySize.Width < Size.Width : DisplaySize.Height < Size.Height))
        {
            textHeight--;
            CalculateSizes(textHeight);
        }

        mOffSize = new(mButtonSize.Width + 6, mButtonSize.Height * 2 + 9);

        var background = RenderUtils.ApplyColorBrightness(sColorDcbBackground, CurrentPrefSet.DcbBrightness, SaabSaidDisplayContext.MIN_BRIGHTNESS_VALUE);
        var borderColor = RenderUtils.ApplyColorBrightness(sColorDcbButtonBorder, CurrentPrefSet.DcbBrightness, SaabSaidDisplayContext.MIN_BRIGHTNESS_VALUE);

        if (CurrentPrefSet.DcbPosition.IsHorizontal())
        {
            // When the bar is wider than the screen, the scroll offset is held in range so the bar
            // can slide but not leave a gap.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(MainEngine.Size.Width - Size.Width, 0);
            var dcbX = DisplaySize.Width > Size.Width ? (DisplaySize.Width - Size.Width) / 2 : mDisplayContext.DcbScrollOffset;
            var dcbY = CurrentPrefSet.DcbPosition == DcbPosition.Bottom ? DisplaySize.Height - Size.Height : 0;

            var row = 1;
            var column = 1;

            // With a menu open, the background fills the whole edge strip; with the menu off, only
            // the small block is drawn, pinned to the top-right corner.
            if (mDisplayContext.DcbMenu != DcbMenu.Off)
            {
                mDcbBounds = new(0, dcbY, DisplaySize.Width, Size.Height);
                Engine.RenderQuad(mDcbBounds, mZCoord, background, default);
            }
            else
            {
                dcbX = DisplaySize.Width - Size.Width;
                dcbY = 0;
                mDcbBounds = new(dcbX, dcbY, Size.Width, Size.Height);
            }

            Engine.RenderQuad(new(dcbX, dcbY, Size.Width, Size.Height), mZCoord, borderColor, default);

            // The menu bounds are clipped so they never start at a negative coordinate or exceed
            // the main engine's size; these are the bounds the mouse is captured to.
            mCurrentMenuBounds = new(Math.Max(0, dcbX), Math.Max(0, dcbY), Math.Min(Size.Width, MainEngine.Size.Width), Math.Min(Size.Height, MainEngine.Size.Height));
            // Capturing the mouse is a one-shot request: the flag is cleared so later frames do
            // not capture again.
            if (mRepositionCursor)
            {
                mInputManager.CaptureMouse(mCurrentMenuBounds);
                mRepositionCursor = false;
            }

            foreach (var button in GetCurrentDcbButtons())
            {
                if (!ButtonIsVisible(button))
                    continue;

                // Buttons fill two rows per column. For column 2, x is two spacings plus one
                // button width past dcbX. Row 1 sits 3 pixels down, and row 2 sits below one
                // button height.
                var x = column * BUTTON_SPACING + (column - 1) * mButtonSize.Width + dcbX;
                var y = (row == 1 ? 3 : 6 + mButtonSize.Height) + dcbY;

                button.Bounds = new(x, y, mButtonSize.Width, button.IsLarge ? mButtonSize.Height * 2 + BUTTON_SPACING : mButtonSize.Height);
                // A large button spans both rows, so it closes its column at once; otherwise the
                // second button of a pair does.
                if (row == 2 || row == 1 && button.IsLarge)
                {
                    column++;
                    row = 1;
                }
                else
                {
                    row = 2;
                }

                PopulateButtonData(button);
                // The buttons draw slightly in front of the background and border quads, with text
                // no larger than both the fitted height and the user's character size.
                button.Render(mZCoord + 0.01, Math.Min(textHeight, CurrentPrefSet.DcbCharSize), CurrentPrefSet.DcbBrightness);
            }
        }
        else
        {
            // This vertical layout mirrors the horizontal one, with the scroll offset and
            // centering applied on the Y axis.
            mDisplayContext.DcbScrollOffset = mDisplayContext.DcbScrollOffset.Clamp(MainEngine.Size.Height - Size.Height, 0);
            var dcbX = CurrentPrefSet.DcbPosition == DcbPosition.Right ? DisplaySize.Width - Size.Width : 0;
            var dcbY = DisplaySize.Height > Size.Height ? (DisplaySize.Height - Size.Height) / 2 : mDisplayContext.DcbScrollOffset;

            if (mDisplayContext.DcbMenu != DcbMenu.Off)
            {
                mDcbBounds = new(dcbX, 0, Size.Width, DisplaySize.Height);
                Engine.RenderQuad(mDcbBounds, mZCoord, background, default);
            }
            else
            {
                dcbX = DisplaySize.Width - Size.Width;
                dcbY = 0;
                mDcbBounds = new(dcbX, dcbY, Size.Width, Size.Height);
            }

            Engine.RenderQuad(new(dcbX, dcbY, Size.Width, Size.Height), mZCoord, borderColor, default);

            mCurrentMenuBounds = new(Math.Max(0, dcbX), Math.Max(0, dcbY), Math.Min(Size.Width, MainEngine.Size.Width), Math.Min(Size.Height, MainEngine.Size.Height));
            if (mRepositionCursor)
            {
                mInputManager.CaptureMouse(mCurrentMenuBounds);
                mRepositionCursor = false;
            }

            var x = dcbX + 3;
            var y = dcbY + 3;

            // Buttons stack top to bottom, and each is advanced by its own height plus spacing.
            // Skipped buttons take no space.
            for (var i = 0; i < GetCurrentDcbButtons().Count; i++)
            {
                var button = GetCurrentDcbButtons()[i];

                if (!ButtonIsVisible(button))
                    continue;

                var height = button.IsLarge ? mButtonSize.Height * 2 + BUTTON_SPACING : mButtonSize.Height;
                button.Bounds = new(x, y, mButtonSize.Width, height);
                y += height + BUTTON_SPACING;

                PopulateButtonData(button);
                button.Render(mZCoord + 0.01, Math.Min(textHeight, CurrentPrefSet.DcbCharSize), CurrentPrefSet.DcbBrightness);
            }
        }

        // The resize event is published only when the menu bounds or the button size actually
        // changed since the previous render.
        if (mCurrentMenuBounds != prevCurrentMenuBounds || mButtonSize != prevButtonSize)
            EventBus.Publish(this, new SaabSaidDcbResized(mCurrentMenuBounds, mButtonSize), DisplaySettings.EventScope);
    }


    bool ICursorChanger.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!Engine.RectangleToScreen(mDcbBounds).Contains(GCursor.Position))
            return false;

        // While the DCB is locked, the move is claimed so nothing else changes the cursor, but the
        // cursor is left as it is.
        if (!mInputManager.Command.DcbUnlocked)
            return true;

        // A cursor change is requested only when it differs from the current one.
        var desiredCursorType = mInputManager.IsMouseClipped ? CursorType.Dcb : CursorType.Select;
        if (mWindowManager.CurrentCursorType != desiredCursorType)
            EventBus.Publish(this, new SaabSaidCursorChangeRequested(desiredCursorType), DisplaySettings.EventScope);

        return true;
    }

    private void PreviewHandleMouseMove(CRCMouseEventArgs e)
    {
        // This clears this window's hovered-button entry; the IInputSink move handler sets it
        // again only while the cursor is over a button.
        mDisplayContext.CursorOverDcbButton[mWindow.Id] = null;
    }

    bool IInputSink.HandleMouseMove(CRCMouseEventArgs e)
    {
        if (!DisplaySettings.ShowDcb) return false;
        var point = Engine.PointToClient(GCursor.Position);
        // The over-DCB flag is updated before the bounds check so it turns false as soon as the
        // cursor leaves.
        mDisplayContext.CursorOverDcb = mDcbBounds.Contains(point);

        if (!mDcbBounds.Contains(point))
            return false;

        if (mClickedButton is not null)
        {
            // Dragging off the pressed button drops it as the clicked button.
            if (!mClickedButton.Bounds.Contains(point))
            {
                mClickedButton = null;
            }
        }

        if (mCurrentMenuBounds.Contains(point) && !mInputManager.Command.DcbUnlocked)
            return true;

        var buttonUnder = GetCurrentDcbButtons().Find(b => b.Bounds.Contains(point));
        // A redraw is requested only when the hovered button changes; a missing entry reads as
        // null.
        if (buttonUnder is not null && !buttonUnder.Equals(mDisplayContext.CursorOverDcbButton.GetValueOrDefault(mWindow.Id)))
        {
            mDisplayContext.CursorOverDcbButton[mWindow.Id] = buttonUnder;
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }

        return true;
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (!DisplaySettings.ShowDcb) return false;

        // Shift with the middle button in a submenu cycles windows before any hit test, so it
        // works anywhere and still falls through.
        if (e.Button == MouseButton.Middle && e.KeyModifiers == KeyModifiers.Shift && mInputManager.Command.Type.IsSubmenu())
        {
            // shift+middle click while in prefset/other submenu = cycle windows
            mWindowManager.CycleActiveWindow();
        }

        var point = Engine.PointToClient(GCursor.Position);

        if (!mDcbBounds.Contains(point))
            return false;

        // Other buttons inside the DCB are consumed without action.
        if (e.Button != MouseButton.Left)
            return true;

        // While the DCB is locked, presses go through only when the active button is a value
        // button.
        if (!mInputManager.Command.DcbUnlocked && ActiveButton is not DcbValueButton)
            return true;

        foreach (var button in GetCurrentDcbButtons())
        {
            // Only the first button containing the point is pressed; hidden buttons have empty
            // bounds and never match.
            if (!button.Bounds.Contains(point))
                continue;

            button.IsDepressed = true;
            mClickedButton = button;
            // The buttons act on the active window, so a press on an inset's own bar activates it.
            mWindowManager.SetActiveWindow(mWindow.Id);
            break;
        }

        return true;
    }
}
