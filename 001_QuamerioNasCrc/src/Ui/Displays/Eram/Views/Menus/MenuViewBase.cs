/*
 * Shows a settings menu whose first row holds a title and a close (X) pick area, with subclasses
 * adding further rows below it. A menu opens only when a MenuRequested event names its own menu
 * type, and it is positioned against the border of the view that asked for it. Mouse and key
 * handlers send input to the close area and the rows after the header row, and they close the menu
 * on clicks outside it or on certain keys. IncDec changes integer settings by property name
 * through ViewMenuSettingsBase, asks for a redraw and records the cursor's offset within the menu.
 * The next Render uses that offset to put the cursor back at the same spot on the moved menu.
 */
using System;
using System.Drawing;
using System.Linq;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HeaderElements;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

public static class MenuTypeExtensions
{
    /// <summary>
    /// Maps a menu type to its header text; any type not listed, such as ChecklistView, gets an
    /// empty title.
    /// </summary>
    public static string GetTitle(this MenuType type) => type switch
    {
        MenuType.TimeView => "TIME",
        MenuType.ResponseAreaView => "RA",
        MenuType.McaView => "MCA",
        MenuType.BeaconCodeView => "CODE",
        MenuType.WeatherStationReportView => "WX",
        MenuType.AltimeterSettingsView => "AS",
        MenuType.CrrView => "CRR",
        _ => ""
    };

    /// <summary>
    /// Checklist menus are 14 wide and every other type is 11; the constructor stores this in
    /// mWidth for subclasses.
    /// </summary>
    public static int GetMenuWidth(this MenuType type) => type == MenuType.ChecklistView ? 14 : 11;
}

/// <summary>
///     A base class for views that are used to display ERAM settings menus.
/// </summary>
public abstract class MenuViewBase : LocatedViewBase, IDisposable, IEramInputSink
{
    /// <summary>
    /// Precedence at which this menu claims mouse input; other precedences, apart from StartInput,
    /// are ignored.
    /// </summary>
    private const PickPrecedenceManager.PickPrecedence PICK_PRECEDENCE = PickPrecedenceManager.PickPrecedence.ViewSettingsMenus;
    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => DisplayPrecedenceManager.DisplayPrecedence.ViewSettingsMenus;

    protected const string FONT_PROP_NAME = "FontSize";
    protected const int MAX_FONT_SIZE = 3;
    protected const int MIN_FONT_SIZE = 1;

    protected const string BRIGHTNESS_PROP_NAME = "Brightness";
    protected const int MAX_BRIGHTNESS = 100;
    protected const int MIN_BRIGHTNESS = 0;
    protected const int BRIGHTNESS_STEP_SIZE = 2;

    protected readonly int mWidth;

    private readonly MenuType mMenuType;
    private readonly Header mHeader;
    private readonly ClosePickArea mClosePickArea;

    /// <summary>
    /// Parameters from the last matching MenuRequested; null until one arrives.
    /// </summary>
    protected IMenuParameters? mParameters;


    private bool mIsDisposed;
    /// <summary>
    /// Set on open so the next Render moves the cursor onto the close area, then cleared.
    /// </summary>
    private bool mRepositionCursor;
    /// <summary>
    /// Cursor offset from the menu's top-left corner, captured after a value change; Render applies
    /// it once and clears it.
    /// </summary>
    private Point? mMaintainCursorOffset;
    /// <summary>
    /// Its border anchors the menu's placement; Render dereferences it, so the menu must not become
    /// visible before HandleEvent has set it.
    /// </summary>
    private Node? mViewRoot;

    /// <inheritdoc />
    protected MenuViewBase(EramDisplayContext displayContext, IStyleManager styleManager, MenuType menuType, Style titleStyle,
        Style borderStyle, Style closePickAreaStyle, Style cursorEmphasisStyle) :
        base(displayContext, styleManager, new Column())
    {
        mMenuType = menuType;
        mWidth = menuType.GetMenuWidth();

        var headerRow = new HeaderRow();
        mHeader = new Header(titleStyle, borderStyle, menuType.GetTitle());
        // Clicking the close area only hides the menu and resets no settings.
        mClosePickArea = new ClosePickArea(closePickAreaStyle, borderStyle, cursorEmphasisStyle, _ =>
        {
            IsVisible = false;
        });

        headerRow.Children.Add(mHeader);
        headerRow.Children.Add(mClosePickArea);
        // The header row stays the first child of mRoot; the input handlers use Skip(1) to pass
        // over it.
        mRoot.Children.Add(headerRow);

        EventBus.Register(this, EventScope);
    }

    /// <summary>
    ///     Handles the <see cref="MenuRequested" /> event.
    /// </summary>
    public void HandleEvent(MenuRequested evt)
    {
        // Every menu instance receives every MenuRequested, and only the one whose type matches
        // reacts.
        if (evt.MenuType != mMenuType)
        {
            return;
        }

        mViewRoot = evt.ViewRoot;
        mParameters = evt.Parameters;
        // Runs after mParameters is set, so overrides can read it, and before the menu becomes
        // visible.
        OpenSetup();
        mRepositionCursor = true;
        IsVisible = true;
    }

    /// <summary>
    ///     Set up the view before it is displayed.
    /// </summary>
    public virtual void OpenSetup()
    {
    }


    /// <inheritdoc />
    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        // Placement options are rebuilt from the view root's border on every frame, so the menu
        // follows that view.
        GetStandardLocationOptions(mViewRoot!.BorderArea);
        base.Render();

        if (mRepositionCursor)
        {
            // The close area's center is in client coordinates and is converted to screen
            // coordinates for the cursor.
            GCursor.Position = Engine.PointToScreen(mClosePickArea.BorderArea.GetCenter());
            mRepositionCursor = false;
        }


        if (mMaintainCursorOffset.HasValue)
        {
            // Example: a bounding box at (100,50) with a stored offset of (12,8) puts the cursor
            // at client (112,58) before conversion; the event lets auto-repeat follow the new
            // position.
            var point = Engine.PointToScreen(new Point(mViewBoundingBox.X + mMaintainCursorOffset.Value.X,
                mViewBoundingBox.Y + mMaintainCursorOffset.Value.Y));
            GCursor.Position = point;
            EventBus.Publish(this, new AutoRepeatCursorLocationChanged(point));
            mMaintainCursorOffset = null;
        }
    }

    /// <summary>
    /// Reads the named int and refuses to step past a limit that has already been reached. For
    /// example, incrementing brightness from 40 gives 42, while incrementing at 100 leaves the
    /// value unchanged, shows the InvalidEnter cursor and cancels auto-repeat.
    /// </summary>
    protected void IncDec(bool increment, ViewMenuSettingsBase settings, string valueName, int max, int min, int stepSize, Action? successAction)
    {
        var value = settings.GetValue(valueName);
        if (increment)
        {
            if (value >= max)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidEnter), EventScope);
                // Cancelling auto-repeat stops a held button from firing again at the limit.
                EventBus.Publish(this, AutoRepeatCanceled.Instance);
                return;
            }

            settings.SetValue(valueName, value + stepSize);
        }
        else
        {
            if (value <= min)
            {
                EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelect), EventScope);
                EventBus.Publish(this, AutoRepeatCanceled.Instance);

                return;
            }

            settings.SetValue(valueName, value - stepSize);
        }

        // The order is redraw request, then cursor offset capture, then the caller's success
        // action.
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
        MaintainCursorOffset();
        successAction?.Invoke();
    }

    /// <summary>
    /// Overload with a step of 1.
    /// </summary>
    protected void IncDec(bool increment, ViewMenuSettingsBase settings, string valueName, int max, int min, Action? successAction = null)
    {
        IncDec(increment, settings, valueName, max, min, 1, successAction);
    }

    /// <summary>
    /// Font size runs from 1 to 3 in steps of 1.
    /// </summary>
    protected void IncDecFont(bool increment, ViewMenuSettingsBase settings, Action successAction)
    {
        IncDec(increment, settings, FONT_PROP_NAME, MAX_FONT_SIZE, MIN_FONT_SIZE, successAction);
    }

    protected void IncDecBrightness(bool increment, ViewMenuSettingsBase settings, Action successAction)
    {
        // Brightness runs from 0 to 100 in steps of 2.
        IncDec(increment, settings, BRIGHTNESS_PROP_NAME, MAX_BRIGHTNESS, MIN_BRIGHTNESS, BRIGHTNESS_STEP_SIZE, successAction);
    }

    protected void MaintainCursorOffset()
    {
        // The screen cursor is converted to client coordinates and stored relative to the current
        // bounding box.
        var point = Engine.PointToClient(GCursor.Position);
        mMaintainCursorOffset = new Point(point.X - mViewBoundingBox.X,
            point.Y - mViewBoundingBox.Y);
    }

    protected void SetTitle(string title)
    {
        // Replaces the title that the constructor took from GetTitle.
        mHeader.SetText(title);
    }

    /// <inheritdoc />
    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
        {
            return false;
        }

        // In the StartInput pass the close area and rows update their emphasis but the move is
        // never claimed.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mClosePickArea.HandleMouseMove(e, precedence);
            // ToList and ForEach send the move to every row, unlike Any below, which stops at the
            // first row that claims it.
            mRoot.Children.Skip(1).ToList().ForEach(c => c.HandleMouseMove(e, precedence));
            return false;
        }

        if (precedence != PICK_PRECEDENCE)
        {
            return false;
        }

        // Mouse cursor emphasis for (X), basic and item settings buttons
        if (mClosePickArea.HandleMouseMove(e, precedence))
        {
            return true;
        }

        if (mRoot.Children.Skip(1).Any(c => c.HandleMouseMove(e, precedence)))
        {
            return true;
        }

        // A move inside the menu's border is claimed even when no element handles it.
        return mRoot.BorderArea.Contains(e.Location);
    }

    /// <inheritdoc />
    public virtual bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        if (!IsVisible)
        {
            return false;
        }

        // A click outside hides the menu at any precedence and returns false, so the click reaches
        // whatever lies underneath.
        if (!mRoot.BorderArea.Contains(e.Location))
        {
            IsVisible = false;
            return false;
        }

        if (precedence != PICK_PRECEDENCE)
        {
            return false;
        }

        // Only Tbp or Tbe buttons are offered to the close area and rows.
        if (e.Button.IsTbpOrTbe())
        {
            if (mClosePickArea.HandleMouseDown(e))
            {
                return true;
            }

            if (mRoot.Children.Skip(1).Any(c => c.HandleMouseDown(e)))
            {
                return true;
            }
        }

        // A click inside that nothing handled shows the invalid-selection cursor and is still
        // claimed.
        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
        return true;
    }

    /// <inheritdoc />
    public bool HandleKeyDown(KeyEventArgs e)
    {
        if (!IsVisible)
        {
            return false;
        }

        // These keys close the menu and pass on; every other key is swallowed while the menu is
        // visible.
        if (e.Key.IsFunction(e) || e.Key == Key.Enter || e.Key == Key.Escape || e.Key.IsMultifunction(e) || e.Key.IsMsgAck(e))
        {
            IsVisible = false;
            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public bool HandleKeyUp(KeyEventArgs e)
    {
        return IsVisible;
    }

    /// <inheritdoc />
    public bool HandleKeyPress(TextInputEventArgs e)
    {
        return IsVisible;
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
