/*
 * Draws the ERAM master toolbar across the top of the display and routes mouse and key input to
 * its buttons. The constructor builds an empty layout tree: a root column holding a row (pick-area
 * column plus menu row) and a bottom border line. Initialize fills the menu row with the master
 * menu's buttons. Each Render repopulates the menu and hides every button that is not an expanded
 * menu button while any menu is expanded. It then draws the toolbar at a z index set by the raise
 * setting and stores the toolbar's height in the display context. Input handlers are called once
 * per pick precedence and return true only when they claim the event at that precedence, reading
 * the suppression state left by the last Render.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Input;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.ToolbarElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Menus;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars;

/// <summary>
///     Represents a display of the ERAM toolbar.
/// </summary>
public class ViewToolbars
    : ViewBase, IEramInputSink, IDisposable
{
    /// <summary>
    /// Thickness of the bottom border line drawn under the toolbar.
    /// </summary>
    private const int INTERIOR_BORDER_WIDTH = 1;
    /// <summary>
    /// Y_PADDING and BUTTON_SPACING form the menu row's padding; BUTTON_SPACING is also the gap
    /// between button columns and between buttons within a column.
    /// </summary>
    private const int Y_PADDING = 3;
    private const int BUTTON_SPACING = 2;

    private readonly Column mRoot;
    /// <summary>
    /// Only the move-down pick area is kept as a field, so it is the only pick area that takes part
    /// in input; the move-up area is hidden and not referenced after construction.
    /// </summary>
    private readonly MoveUpDownPickArea mMoveDownPickArea;
    /// <summary>
    /// Receives one Column per distinct button column in Initialize.
    /// </summary>
    private readonly Row mMenuWrapper;

    private readonly MasterMenu mMasterMenu;
    /// <summary>
    /// Set by Render to true when any menu button in the master menu is expanded; VisibleButtons
    /// reads it to narrow input to expanded menu buttons.
    /// </summary>
    private bool mMasterMenuSuppressed = false;

    private bool mIsDisposed = false;

    /// <summary>
    /// The toolbar counts as hidden when the master toolbar setting is off or the declutter level
    /// is 1 or more; every render and input path exits early in that case.
    /// </summary>
    private bool IsVisible => DisplaySettings.MasterToolbarVisible && DisplaySettings.DeclutterLevel < 1;
    /// <summary>
    /// Lazily evaluated, so the filter uses the value of mMasterMenuSuppressed at enumeration time
    /// rather than when the property is read.
    /// </summary>
    private IEnumerable<ButtonBase> VisibleButtons
    {
        get
        {
            return mMasterMenu.AllButtons.Where(b =>
            {
                if (mMasterMenuSuppressed)
                {
                    return b is MenuButton button && button.IsExpanded;
                }
                return true;
            });
        }
    }

    /// <summary>
    /// Builds only the container structure; no buttons are added here, so Initialize must run
    /// before a Render can show any buttons.
    /// </summary>
    public ViewToolbars(EramDisplayContext displayContext, Styles.IStyleManager styleManager, IMenuFactory menuFactory)
        : base(displayContext, styleManager)
    {
        mMasterMenu = menuFactory.CreateMenu<MasterMenu>();

        mRoot = new Column
        {
            Style = mStyles.HorizontalToolbar
        };

        var mainWrapper = new Row();
        mRoot.Children.Add(mainWrapper);

        var moveUpDownPickAreaWrapper = new Column();
        mainWrapper.Children.Add(moveUpDownPickAreaWrapper);

        var moveUpPickArea = new MoveUpDownPickArea(
            isUp: true,
            mStyles.HorizontalToolbarMoveUpPickArea,
            mStyles.HorizontalToolbarMoveUpPickAreaBorder,
            mStyles.ToolbarCursorSelectionEmphasisBox)
        {
            Visibility = Visibility.Hidden
        };

        moveUpDownPickAreaWrapper.Children.Add(moveUpPickArea);

        mMoveDownPickArea = new MoveUpDownPickArea(
            isUp: false,
            mStyles.HorizontalToolbarMoveDownPickArea,
            mStyles.HorizontalToolbarMoveDownPickAreaBorder,
            mStyles.ToolbarCursorSelectionEmphasisBox);

        moveUpDownPickAreaWrapper.Children.Add(mMoveDownPickArea);

        mMenuWrapper = new Row
        {
            Padding = new Padding(Y_PADDING, BUTTON_SPACING),
            Gap = BUTTON_SPACING
        };
        mainWrapper.Children.Add(mMenuWrapper);

        var bottomBorder = new HorizontalLine(mStyles.ToolbarInteriorBorder, INTERIOR_BORDER_WIDTH);
        mRoot.Children.Add(bottomBorder);
    }

    /// <summary>
    /// Groups the master menu buttons by Column and orders each group by Row. For example, buttons
    /// at (column 0, row 1), (column 0, row 0) and (column 1, row 0) give two columns, the first
    /// holding row 0 then row 1. Column order follows the first appearance of each Column value.
    /// </summary>
    public override Task Initialize()
    {
        var menuGroups = mMasterMenu.Buttons
            .GroupBy(b => b.Column)
            .Select(group => group.OrderBy(b => b.Row));

        foreach (var group in menuGroups)
        {
            var column = new Column
            {
                Gap = BUTTON_SPACING
            };
            column.Children.AddRange(group.Select(b => b.Button.Root));
            mMenuWrapper.Children.Add(column);
        }

        return Task.CompletedTask;
    }

    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        // The raised or lowered precedence sets the z index, so the toolbar draws above or below
        // other display elements.
        var z = DisplaySettings.RaiseMasterToolbar
            ? DisplayPrecedenceManager.DisplayPrecedence.RaisedMasterToolbar.GetZIndex(DisplaySettings)
            : DisplayPrecedenceManager.DisplayPrecedence.LoweredMasterToolbar.GetZIndex(DisplaySettings);

        // Populate runs before the expansion check so that suppression reflects the current menu
        // contents.
        mMasterMenu.Populate();

        // Expanded menu buttons keep their current visibility. All other buttons are hidden while
        // any menu is expanded and shown again once none is.
        mMasterMenuSuppressed = mMasterMenu.AllButtons.OfType<MenuButton>().Any(b => b.IsExpanded);
        mMasterMenu.AllButtons
            .Where(b => !(b is MenuButton button && button.IsExpanded))
            .ToList()
            .ForEach(b =>
            {
                b.Root.Visibility = mMasterMenuSuppressed ? Visibility.Hidden : Visibility.Visible;
            });

        // Reset every frame to the engine width so the toolbar spans the full display after a
        // resize.
        mRoot.MinWidth = new HorizontalMeasurement(Engine.Size.Width);

        mRoot.Render(Engine, z, new AnchoredLocation(new Point(0, 0), Anchor.TopLeft));

        // Read after Render so the measured height of the drawn toolbar is published for use
        // elsewhere.
        mDisplayContext.ToolbarHeight = mRoot.TotalSize.Height;
    }

    /// <summary>
    /// Each precedence branch answers only for its own level, and only the set (raised or lowered)
    /// that matches RaiseMasterToolbar is considered. The id argument is not used.
    /// </summary>
    public bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
        {
            return false;
        }

        // StartInput passes the move to the pick area and to every button and child, ignoring
        // suppression, and always returns false so this pass never claims the event.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mMoveDownPickArea.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);

            foreach (var button in mMasterMenu.AllButtons)
            {
                button.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);
                button.GetChildren().ToList().ForEach(b => b.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput));
            }

            return false;
        }

        if (DisplaySettings.RaiseMasterToolbar)
        {
            if (precedence == PickPrecedenceManager.PickPrecedence.RaisedHorizontalToolbarMoveDownUp
                    && mMoveDownPickArea.HandleMouseMove(e, precedence))
            {
                return true;
            }

            // Children are ordered by descending SubLevel, so the deepest submenu is tried first;
            // Any stops at the first child that claims the move.
            if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbarChildMenuButtons)
            {
                return VisibleButtons
                    .SelectMany(b => b.GetChildren())
                    .OrderByDescending(c => c.SubLevel)
                    .Any(c => c.HandleMouseMove(e, precedence));
            }

            if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbarButtons)
            {
                return VisibleButtons.Any(b => b.HandleMouseMove(e, precedence));
            }

            // Lowest toolbar level: any point inside the toolbar's border area is claimed even if
            // no button handled it.
            if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbar)
            {
                return mRoot.BorderArea.Contains(e.Location);
            }
        }
        else
        {
            if (precedence == PickPrecedenceManager.PickPrecedence.LoweredHorizontalToolbarMoveDownUp
                    && mMoveDownPickArea.HandleMouseMove(e, precedence))
            {
                return true;
            }

            if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbarChildMenuButtons)
            {
                return VisibleButtons
                    .SelectMany(b => b.GetChildren())
                    .OrderByDescending(c => c.SubLevel)
                    .Any(c => c.HandleMouseMove(e, precedence));
            }

            if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbarButtons)
            {
                return VisibleButtons.Any(b => b.HandleMouseMove(e, precedence));
            }

            if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbar)
            {
                return mRoot.BorderArea.Contains(e.Location);
            }
        }
        return false;
    }

    /// <summary>
    /// Mirrors HandleMouseMove's precedence structure, but a claimed click on the pick area or on
    /// the toolbar body also requests the invalid-selection cursor.
    /// </summary>
    public bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
        {
            return false;
        }

        // Checked before the raise/lower split and before the mouse-button filter, so Altitude
        // Limits buttons see every click at this precedence.
        if (precedence == PickPrecedenceManager.PickPrecedence.AltitudeLimitsMenu)
        {
            // Special methods intercept the Altitude Limits menu button
            return mMasterMenu.AllButtons
                .Where(b => b.Type == ButtonType.AltitudeLimitsMenu)
                .Any(b => b.HandleMouseDown(e, precedence));
        }

        if (DisplaySettings.RaiseMasterToolbar)
        {
            // Only buttons passing IsTbpOrTbe reach the pick area and toolbar buttons; any other
            // mouse button skips to the toolbar-body check below.
            if (e.Button.IsTbpOrTbe())
            {
                if (precedence == PickPrecedenceManager.PickPrecedence.RaisedHorizontalToolbarMoveDownUp)
                {
                    // The move-down area only requests the invalid-selection cursor and claims the
                    // click; it does not move the toolbar here.
                    if (mMoveDownPickArea.BorderArea.Contains(e.Location))
                    {
                        EventBus.Publish(
                            sender: this,
                            new EramCursorChangeRequested(CursorType.InvalidSelection),
                            EventScope);
                        return true;
                    }
                }

                if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbarChildMenuButtons)
                {
                    return VisibleButtons
                        .SelectMany(b => b.GetChildren())
                        .OrderByDescending(c => c.SubLevel)
                        .Any(c => c.HandleMouseDown(e, precedence));
                }

                if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbarButtons)
                {
                    return VisibleButtons.Any(b => b.HandleMouseDown(e, precedence));
                }
            }
            // A click on the toolbar body that no button took, with any mouse button, requests the
            // invalid-selection cursor and is claimed.
            if (precedence == PickPrecedenceManager.PickPrecedence.RaisedMasterToolbar)
            {
                if (mRoot.BorderArea.Contains(e.Location))
                {
                    EventBus.Publish(
                        sender: this,
                        new EramCursorChangeRequested(CursorType.InvalidSelection),
                        EventScope);
                    return true;
                }
            }
        }
        else
        {
            if (e.Button.IsTbpOrTbe())
            {
                if (precedence == PickPrecedenceManager.PickPrecedence.LoweredHorizontalToolbarMoveDownUp)
                {
                    if (mMoveDownPickArea.BorderArea.Contains(e.Location))
                    {
                        EventBus.Publish(
                            sender: this,
                            new EramCursorChangeRequested(CursorType.InvalidSelection),
                            EventScope);
                        return true;
                    }
                }

                if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbarChildMenuButtons)
                {
                    return VisibleButtons
                        .SelectMany(b => b.GetChildren())
                        .OrderByDescending(c => c.SubLevel)
                        .Any(c => c.HandleMouseDown(e, precedence));
                }

                if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbarButtons)
                {
                    return VisibleButtons.Any(b => b.HandleMouseDown(e, precedence));
                }
            }
            if (precedence == PickPrecedenceManager.PickPrecedence.LoweredMasterToolbar)
            {
                if (mRoot.BorderArea.Contains(e.Location))
                {
                    EventBus.Publish(
                        sender: this,
                        new EramCursorChangeRequested(CursorType.InvalidSelection),
                        EventScope);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only the StartInput pass does work; it forwards the release to every button and child, and
    /// the method always returns false.
    /// </summary>
    public bool HandleMouseUp(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
        {
            return false;
        }

        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            foreach (var button in mMasterMenu.AllButtons)
            {
                button.HandleMouseUp(e);
                button.GetChildren().ToList().ForEach(b => b.HandleMouseUp(e));
            }
        }

        return false;
    }

    /// <summary>
    /// Key events go only to Altitude Limits menu buttons, and unlike the mouse handlers there is
    /// no visibility check.
    /// </summary>
    public virtual bool HandleKeyDown(KeyEventArgs e)
    {
        return mMasterMenu.AllButtons
            .Where(b => b.Type == ButtonType.AltitudeLimitsMenu)
            .Any(b => b.HandleKeyDown(e));
    }

    public virtual bool HandleKeyPress(TextInputEventArgs e)
    {
        return mMasterMenu.AllButtons
            .Where(b => b.Type == ButtonType.AltitudeLimitsMenu)
            .Any(b => b.HandleKeyPress(e));
    }

    #region Dispose pattern

    /// <summary>
    /// The mIsDisposed guard makes repeated calls do nothing; the master menu is disposed only on
    /// the disposing path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            mMasterMenu.Dispose();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        // Stops the runtime from calling a finalizer for an object that has already been disposed.
        GC.SuppressFinalize(this);
    }

    #endregion
}
