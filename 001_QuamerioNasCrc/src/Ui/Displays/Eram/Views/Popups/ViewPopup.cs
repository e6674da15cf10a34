/*
 * Shows a one-line, centered text popup in a bordered column beside a view when a PopupRequested
 * event arrives. The popup type supplies the styles, the text and the minimum width. The popup
 * offers two placements, right of the view and left of it, and it moves the cursor to its own
 * center on the first render after opening. It closes on the clear key, on the start of message
 * input, or on any Tbp or Tbe click at its pick precedence, publishing PopupClosed each time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Popups;

/// <summary>
///     View popup
/// </summary>
public class ViewPopup : ViewBase, IEramInputSink, IDisposable
{
    private const int Y_PADDING = 2;
    private const int BORDER_WIDTH = 1;
    private const PickPrecedenceManager.PickPrecedence PICK_PRECEDENCE = PickPrecedenceManager.PickPrecedence.ViewFunctionMenus;
    private const DisplayPrecedenceManager.DisplayPrecedence DISPLAY_PRECEDENCE = DisplayPrecedenceManager.DisplayPrecedence.ViewFunctionMenus;

    private readonly Column mRoot;
    private readonly Text mText;
    /// <summary>
    /// Candidate placements, rebuilt from the requesting view's border on each PopupRequested.
    /// </summary>
    private readonly List<DrawAnchoredLocation> mLocationOptions = [];


    private bool mIsDisposed;
    private bool mIsVisible;
    /// <summary>
    /// Set on open so that only the first Render afterwards moves the cursor.
    /// </summary>
    private bool mMoveCursor;

    /// <inheritdoc />
    public ViewPopup(EramDisplayContext displayContext, IStyleManager styleManager) : base(displayContext, styleManager)
    {
        mRoot = new Column
        {
            Border = new Border(BORDER_WIDTH),
            Padding = new Padding(Y_PADDING)
        };

        mText = new Text("", new Style())
        {
            HorizontalAlignment = HorizontalAlignment.Center
        };
        mRoot.Children.Add(mText);

        EventBus.Register(this, EventScope);
    }

    /// <summary>
    ///     Handles the <see cref="PopupRequested" /> event.
    /// </summary>
    public void HandleEvent(PopupRequested evt)
    {
        // Fills the body, border and emphasised-border styles for this popup type.
        evt.PopupType.GetStyles(mStyles, out var style, out var borderStyle, out var emphasisedBorderStyle);
        mRoot.Style = style;
        mRoot.Border.Style = borderStyle;
        mRoot.Border.CursorEmphasisStyle = emphasisedBorderStyle;

        // Text and styles must be set before GetLocations, because GetHeight measures the laid-out
        // popup.
        mText.SetText(evt.PopupType.GetText(evt.Parameters), style);
        mText.Style = style;
        mText.MinWidth = new HorizontalMeasurement(evt.PopupType.GetWidth(), style);

        // Clearing first keeps placements from an earlier request from lingering.
        mLocationOptions.Clear();
        mLocationOptions.AddRange(GetLocations(evt.ViewRoot));
        mMoveCursor = true;
        mIsVisible = true;
    }

    /// <summary>
    ///     Handles the <see cref="ClearKeyPressed" /> event. This effectively closes any open view.
    /// </summary>
    public void HandleEvent(ClearKeyPressed _)
    {
        // Publishes false, the same value that a click outside the popup produces.
        EventBus.Publish(this, new PopupClosed(false), EventScope);
        mIsVisible = false;
    }

    /// <summary>
    ///     Handles the <see cref="MessageInputStarted" /> event. This effectively closes any open view.
    /// </summary>
    public void HandleEvent(MessageInputStarted _)
    {
        EventBus.Publish(this, new PopupClosed(false), EventScope);
        mIsVisible = false;
    }

    /// <inheritdoc />
    public override void Render()
    {
        if (!mIsVisible)
        {
            return;
        }

        // The z-index comes from the function-menu display precedence.
        mRoot.Render(Engine, DISPLAY_PRECEDENCE.GetZIndex(DisplaySettings), mLocationOptions);

        if (!mMoveCursor)
        {
            return;
        }

        mMoveCursor = false;
        GCursor.Position = Engine.PointToScreen(mRoot.BorderArea.GetCenter());
    }

    private List<DrawAnchoredLocation> GetLocations(Node viewNode)
    {
        // Centers the popup vertically on the view using integer division; for example, a border
        // at Y=200 with height 100 and a popup height of 20 gives 200+50-10 = 240.
        var centerY = viewNode.BorderArea.Y + viewNode.BorderArea.Height / 2 - GetHeight() / 2;
        var rightLocation = new Point(viewNode.BorderArea.Right + 1, centerY);
        // Both points sit one unit outside the view's left or right edge.
        var leftLocation = new Point(viewNode.BorderArea.Left - 1, centerY);

        // The left-side entry uses Anchor.TopRight as its draw anchor, unlike the right-side
        // entry.
        return [
            // Right side
            new DrawAnchoredLocation(
                new AnchoredLocation(rightLocation, Anchor.TopLeft),
                Anchor.TopLeft
            ),
            // Left side
            new DrawAnchoredLocation(
                new AnchoredLocation(leftLocation, Anchor.TopLeft),
                Anchor.TopRight
            )
        ];
    }

    private int GetHeight()
    {
        // Lays out the root first so that BorderArea reflects the current text and styles.
        mRoot.Calculate(Engine);
        return mRoot.BorderArea.Height;
    }

    /// <inheritdoc />
    public bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!mIsVisible)
        {
            return false;
        }

        // In the StartInput pass the border emphasis is updated but the move is not claimed.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mRoot.HandleMouseMove(e, precedence);
            return false;
        }

        return precedence == PICK_PRECEDENCE && mRoot.HandleMouseMove(e, precedence);
    }

    /// <inheritdoc />
    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        // Any Tbp or Tbe click at this precedence closes the popup, whether it lands inside or
        // outside it.
        if (!mIsVisible || precedence != PICK_PRECEDENCE || !e.Button.IsTbpOrTbe())
        {
            return false;
        }

        // The flag is true only when the click lands inside the popup's border.
        EventBus.Publish(this, new PopupClosed(mRoot.BorderArea.Contains(e.Location)), EventScope);
        mIsVisible = false;
        return true;
    }

    #region IDisposable Support

    /// <summary>
    ///     Disposes the object
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls do nothing after the first.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
