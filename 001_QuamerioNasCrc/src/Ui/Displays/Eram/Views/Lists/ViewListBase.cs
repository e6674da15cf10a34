/*
 * Draws a movable list window with a header row above a bordered black content column that
 * subclasses fill. The header row holds a menu button, a title bar that starts a move, and a
 * suppress button. Opaque and transparent modes each have their own display precedence, pick
 * precedence and header styles. The mode is read from the subclass's ViewSettings on every Render
 * and mouse event. Visibility and location are kept in those settings rather than in the view. The
 * constructor hooks the settings' visibility callback, and disposing the view unhooks it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Lists;

public abstract class ViewListBase : MovableViewBase, IDisposable
{
    private readonly System.Nullable<MenuType> mMenuType;
    private readonly DisplayPrecedenceManager.DisplayPrecedence mOpaqueDisplayPrecedence;
    private readonly DisplayPrecedenceManager.DisplayPrecedence mTransparentDisplayPrecedence;
    private readonly PickPrecedenceManager.PickPrecedence mOpaquePickPrecedence;
    private readonly PickPrecedenceManager.PickPrecedence mTransparentPickPrecedence;

    private readonly Styles.Style mOpaqueHeaderStyle;
    private readonly Styles.Style mOpaqueMenuPickAreaStyle;
    private readonly Styles.Style mOpaqueSuppressPickAreaStyle;
    private readonly Styles.Style mTransparentHeaderStyle;
    private readonly Styles.Style mTransparentMenuPickAreaStyle;
    private readonly Styles.Style mTransparentSuppressPickAreaStyle;
    private readonly Styles.Style mBorderStyle;

    protected readonly Column mListContents;

    private readonly HeaderRow mHeaderRow;
    private readonly MenuPickArea mMenuButton;
    private readonly Components.HeaderElements.Header mMoveButton;
    private readonly SuppressPickArea mSuppressButton;

    private const int BORDER_WIDTH = 1;

    protected bool mIsDisposed;

    /// <summary>
    /// Adds the header row before the content column under mRoot, so the header lays out above the
    /// content. The header elements start with transparent styles, and Render swaps in the opaque
    /// ones whenever IsOpaque is set.
    /// </summary>
    protected ViewListBase(
        DisplayPrecedenceManager.DisplayPrecedence opaqueDisplayPrecedence,
        DisplayPrecedenceManager.DisplayPrecedence transparentDisplayPrecedence,
        PickPrecedenceManager.PickPrecedence opaquePickPrecedence,
        PickPrecedenceManager.PickPrecedence transparentPickPrecedence,
        Styles.Style opaqueHeaderStyle,
        Styles.Style opaqueMenuPickAreaStyle,
        Styles.Style opaqueSuppressPickAreaStyle,
        Styles.Style transparentHeaderStyle,
        Styles.Style transparentMenuPickAreaStyle,
        Styles.Style transparentSuppressPickAreaStyle,
        Styles.Style borderStyle,
        Styles.Style moveFrameStyle,
        EramDisplayContext displayContext,
        ISoundManager soundManager,
        IStyleManager styleManager,
        MenuType menuType) : base(moveFrameStyle, displayContext, soundManager, styleManager, new Column())
    {
        mMenuType = menuType;
        mOpaqueDisplayPrecedence = opaqueDisplayPrecedence;
        mTransparentDisplayPrecedence = transparentDisplayPrecedence;
        mOpaquePickPrecedence = opaquePickPrecedence;
        mTransparentPickPrecedence = transparentPickPrecedence;
        mOpaqueHeaderStyle = opaqueHeaderStyle;
        mOpaqueMenuPickAreaStyle = opaqueMenuPickAreaStyle;
        mOpaqueSuppressPickAreaStyle = opaqueSuppressPickAreaStyle;
        mTransparentHeaderStyle = transparentHeaderStyle;
        mTransparentMenuPickAreaStyle = transparentMenuPickAreaStyle;
        mTransparentSuppressPickAreaStyle = transparentSuppressPickAreaStyle;
        mBorderStyle = borderStyle;

        mHeaderRow = new HeaderRow();

        // Picking the menu button publishes a MenuRequested event with the menu type, the root
        // node and the subclass's MenuParameters, scoped to this view's EventScope.
        mMenuButton = new MenuPickArea(mTransparentMenuPickAreaStyle, mBorderStyle, mStyles.CursorSelectionEmphasis, _ =>
        {
            if (mMenuType != null)
            {
                EventBus.Publish(this, new MenuRequested(mMenuType.Value, mRoot, MenuParameters), EventScope);
            }
        });

        // WidthGrow lets the title header take the row's spare width, so it fills the space
        // between the two pick areas.
        mMoveButton = new Components.HeaderElements.Header(mTransparentHeaderStyle, mBorderStyle, "")
        {
            WidthGrow = 1,
            PickAction = _ => StartMove(),
            Padding = new Padding(0, 2)
        };
        mMoveButton.Border.CursorEmphasisStyle = mStyles.CursorSelectionEmphasis;

        // Suppressing writes false into ViewSettings.IsVisible, which hides the view until
        // something sets it visible again.
        mSuppressButton = new SuppressPickArea(mTransparentSuppressPickAreaStyle, mBorderStyle, mStyles.CursorSelectionEmphasis, _ => IsVisible = false);

        mHeaderRow.Children.Add(mMenuButton);
        mHeaderRow.Children.Add(mMoveButton);
        mHeaderRow.Children.Add(mSuppressButton);

        mRoot.Children.Add(mHeaderRow);

        // The border is BORDER_WIDTH (1) wide. Render and Calculate clear its style when
        // ShowBorder is off and collapse the column when HasContent is false.
        mListContents = new Column
        {
            Border = new Border(BORDER_WIDTH, mBorderStyle, null),
            Style = new Style(null, EramColor.Black, null, null),
            WidthGrow = 1
        };
        mRoot.Children.Add(mListContents);

        // Whenever the settings turn visible, the view asks DisplaySettings to show it on top at
        // the precedence for its current opacity.
        ViewSettings.OnIsVisibleChanged = isVisible =>
        {
            if (isVisible)
            {
                DisplaySettings.DisplayOnTop(ViewSettings.IsOpaque ? mOpaqueDisplayPrecedence : mTransparentDisplayPrecedence);
            }
        };
    }

    /// <summary>
    /// Passes the header style on as the menu and suppress pick-area styles, so all three header
    /// elements share one opaque and one transparent style.
    /// </summary>
    protected ViewListBase(
        DisplayPrecedenceManager.DisplayPrecedence opaqueDisplayPrecedence,
        DisplayPrecedenceManager.DisplayPrecedence transparentDisplayPrecedence,
        PickPrecedenceManager.PickPrecedence opaquePickPrecedence,
        PickPrecedenceManager.PickPrecedence transparentPickPrecedence,
        Styles.Style opaqueHeaderStyle,
        Styles.Style transparentHeaderStyle,
        Styles.Style borderStyle,
        Styles.Style moveFrameStyle,
        EramDisplayContext displayContext,
        ISoundManager soundManager,
        IStyleManager styleManager,
        MenuType menuType) : this(
        opaqueDisplayPrecedence, transparentDisplayPrecedence,
        opaquePickPrecedence, transparentPickPrecedence,
        opaqueHeaderStyle, opaqueHeaderStyle, opaqueHeaderStyle,
        transparentHeaderStyle, transparentHeaderStyle, transparentHeaderStyle,
        borderStyle, moveFrameStyle,
        displayContext,
        soundManager,
        styleManager,
        menuType)
    {
    }

    protected abstract bool HasContent { get; }

    protected abstract ViewListMenuSettingsBase ViewSettings { get; }

    private bool IsOpaque => ViewSettings.IsOpaque;

    private bool ShowBorder => ViewSettings.ShowBorder;

    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => IsOpaque ? mOpaqueDisplayPrecedence : mTransparentDisplayPrecedence;

    protected override PickPrecedenceManager.PickPrecedence PickPrecedence => IsOpaque ? mOpaquePickPrecedence : mTransparentPickPrecedence;

    /// <summary>
    /// With no content, the move frame outlines only the header row; otherwise it covers the whole
    /// root.
    /// </summary>
    protected override Size MoveFrameSize => !HasContent ? mHeaderRow.TotalSize : mRoot.TotalSize;

    protected virtual IMenuParameters MenuParameters => null;

    protected override AnchoredLocation Location
    {
        get => ViewSettings.Location;
        set => ViewSettings.Location = value;
    }

    protected override bool IsVisible
    {
        // A DeclutterLevel of 2 or more hides the view whatever its setting. The setter only
        // changes the stored setting, so at level 2 assigning true still leaves IsVisible false.
        get => DisplaySettings.DeclutterLevel < 2 && ViewSettings.IsVisible;
        set => ViewSettings.IsVisible = value;
    }

    public override void Render()
    {
        // Update the header button styles
        mMenuButton.Style = IsOpaque ? mOpaqueMenuPickAreaStyle : mTransparentMenuPickAreaStyle;
        mMoveButton.Style = IsOpaque ? mOpaqueHeaderStyle : mTransparentHeaderStyle;
        mSuppressButton.Style = IsOpaque ? mOpaqueSuppressPickAreaStyle : mTransparentSuppressPickAreaStyle;

        mListContents.Border.Style = ShowBorder ? mBorderStyle : null;
        mListContents.Visibility = HasContent ? Visibility.Visible : Visibility.Collapsed;

        // Lays out at the z-index of the current precedence and at the stored location. It then
        // records the result in mViewBoundingBox, which HandleMouseMove uses to claim moves over
        // the view.
        mRoot.Render(Engine, DisplayPrecedence.GetZIndex(DisplaySettings), Location);
        mViewBoundingBox = new Rectangle(mRoot.Location, mRoot.TotalSize);

        base.Render();
    }

    /// <summary>
    /// Applies the same border and visibility choices as Render, then lays out without drawing and
    /// returns the root's full size.
    /// </summary>
    protected Size Calculate()
    {
        mListContents.Border.Style = ShowBorder ? mBorderStyle : null;
        mListContents.Visibility = HasContent ? Visibility.Visible : Visibility.Collapsed;

        mRoot.Calculate(Engine);
        return mRoot.TotalSize;
    }

    protected void SetTitle(string title)
    {
        mMoveButton.SetText(title);
    }

    /// <summary>
    /// Subclasses override this to add their own nodes to hover and click dispatch.
    /// </summary>
    protected virtual List<Node> GetMouseEventNodes() => [mMenuButton, mMoveButton, mSuppressButton];

    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        // If we aren't visible, we don't do anything
        if (!IsVisible)
        {
            return false;
        }

        // Mouse Highlighting happens on the StartInput precedence, and shouldn't count as really handling anything
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput || precedence == PickPrecedenceManager.PickPrecedence.CapturedInput)
        {
            // Every node gets the move at StartInput precedence, so hover emphasis updates even
            // during a captured-input pass.
            mMousePos = e.Location;
            GetMouseEventNodes().ForEach(n => n.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput));
            return false;
        }

        if (mIsMoving)
        {
            return base.HandleMouseMove(e, precedence, id);
        }

        // Only the pick precedence matching the current opacity is handled, so the view answers in
        // just one of its two pick passes.
        if (precedence != PickPrecedence)
        {
            return false;
        }

        // Exists stops at the first node that handles the move. If no node does, the view still
        // claims moves inside its last rendered bounding box.
        if (GetMouseEventNodes().Exists(n => n.HandleMouseMove(e, precedence)))
        {
            return true;
        }

        return mViewBoundingBox.Contains(e.Location);
    }

    public override bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        // If we aren't visible, we don't do anything
        if (!IsVisible)
        {
            return false;
        }

        if (mIsMoving)
        {
            return base.HandleMouseDown(e, precedence, id);
        }

        if (precedence != PickPrecedence)
        {
            return false;
        }

        // Handle TBP and TBE
        if (e.Button.IsTbpOrTbe())
        {
            // Only TBP or TBE buttons reach the header nodes; any other button goes straight to
            // the content check.
            if (GetMouseEventNodes().Exists(n => n.HandleMouseDown(e)))
            {
                return true;
            }
        }

        // While content is shown, a click inside the root's border area that no header node took
        // gets the invalid-selection cursor and counts as handled. With no content, such a click
        // returns false.
        if (HasContent)
        {
            if (mRoot.BorderArea.Contains(e.Location))
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
                return true;
            }
        }

        return false;
    }

    protected virtual void Dispose(bool disposing)
    {
        // After the first call, later calls return at once.
        if (mIsDisposed)
        {
            return;
        }

        // Only the managed path clears the callback. While the callback is set, the settings
        // object holds a reference to this view and keeps calling it on visibility changes.
        if (disposing)
        {
            // Eliminate the reference to this view from the view settings
            ViewSettings.OnIsVisibleChanged = null;
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
