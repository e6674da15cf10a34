/*
 * Builds one toolbar button as a right-aligned row of up to three parts: an optional Bcpa column
 * when the type has one, a bordered pick area holding two label lines, and a collapsed anchor that
 * carries an absolutely positioned expansion row. Populate sets the Bcpa style and pickability
 * from the button's own tearoff and the tearoffs in the display settings, so it must run before
 * the Bcpa answers the mouse. Mouse handlers try the Bcpa first, then the pick area. Their pick
 * callbacks feed tearoff deletion, publish events on the display's event scope, or run the
 * subclass PickAction.
 */
using System;
using System.Collections.Generic;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Utils;
using HorizontalAlignment = Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.HorizontalAlignment;
using Position = Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Position;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Toolbars.Buttons;

/// <summary>
/// Base class for all toolbar buttons.
/// </summary>
public abstract class ButtonBase
{
    private const int BCPA_WIDTH_CHARS = 1;
    private const int BCPA_FONT_SIZE = 2;
    protected const int BORDER_WIDTH = 1;
    protected const int EXPANSION_BORDER_WIDTH = 2;
    /// <summary>
    /// Stays null when the type has no Bcpa; each use below checks for null first.
    /// </summary>
    private readonly Column mBcpa;
    private readonly Style mStyle;
    private readonly Text mLine1Text;
    private readonly Text mLine2Text;

    protected readonly IStyleManager mStyles;
    protected readonly EramDisplayContext mDisplayContext;
    protected readonly Column mPickArea;
    protected readonly Column mExpansionAnchor;
    protected readonly Row mExpansionRoot;

    /// <summary>
    /// When false, HandlePick requests the invalid-selection cursor instead of running PickAction,
    /// and HandleMouseMove skips the pick area.
    /// </summary>
    protected bool mIsSelectable = true;
    /// <summary>
    /// False until Populate runs, so a fresh button's Bcpa ignores mouse moves and downs.
    /// </summary>
    private bool mBcpaIsPickable;
    private bool mIsExpanded;

    /// <summary>
    /// The default does nothing; the bool is the isEnter flag passed through from HandlePick.
    /// </summary>
    protected virtual Action<bool> PickAction => _ => { };

    protected EramDisplaySettings DisplaySettings => mDisplayContext.Settings;

    protected int EventScope => mDisplayContext.EventScope;

    protected ButtonBase(ButtonType type, int subLevel, TearoffBase tearoff, Style style,
        Style borderStyle, IStyleManager styleManager, EramDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        mStyles = styleManager;
        mStyle = style;
        Type = type;
        SubLevel = subLevel;
        Tearoff = tearoff;

        // Children are added left to right: Bcpa if present, then the pick area, then the
        // expansion anchor.
        Root = new Row { HorizontalAlignment = HorizontalAlignment.Right };

        if (type.HasBcpa())
        {
            mBcpa = new Column
            {
                MinWidth = new HorizontalMeasurement(BCPA_WIDTH_CHARS, BCPA_FONT_SIZE),
                Border = new Border(BORDER_WIDTH, borderStyle, mStyles.ToolbarCursorSelectionEmphasisBox),
                PickAction = HandleBcpaPicked,
            };
            Root.Children.Add(mBcpa);
        }

        mPickArea = new Column
        {
            MinWidth = new HorizontalMeasurement(7, mStyle, 9),
            Border = new Border(BORDER_WIDTH, borderStyle, mStyles.ToolbarCursorSelectionEmphasisBox),
            Style = mStyle,
            HorizontalAlignment = HorizontalAlignment.Center,
            PickAction = HandlePick
        };

        var lines = type.GetLines();
        mLine1Text = new Text(lines[0], mStyle);
        mPickArea.Children.Add(mLine1Text);
        mLine2Text = new Text(lines[1], mStyle);
        mPickArea.Children.Add(mLine2Text);

        Root.Children.Add(mPickArea);

        mExpansionAnchor = new Column
        {
            Visibility = Visibility.Collapsed
        };
        // Absolute positioning lets the expansion row draw outside the collapsed anchor, shifted
        // by a margin of minus the expansion border width (−2).
        mExpansionRoot = new Row
        {
            Position = Position.Absolute,
            Border = new Border(EXPANSION_BORDER_WIDTH, mStyles.ButtonExpansionOutline),
            Margin = new Margin(-EXPANSION_BORDER_WIDTH, 0, 0, 0)
        };
        mExpansionAnchor.Children.Add(mExpansionRoot);
        Root.Children.Add(mExpansionAnchor);
    }

    public ButtonType Type { get; }

    public int SubLevel { get; }

    public TearoffBase? Tearoff { get; }

    public Node Root { get; }

    public bool IsPendingDelete { get; set; }

    public bool IsExpanded
    {
        get => mIsExpanded;
        protected set
        {
            // The z-index changes only on a real transition, so repeated sets cannot drift it.
            // Expanding from 0 gives 0.001, and collapsing returns it to 0.
            if (mIsExpanded != value)
            {
                mExpansionAnchor.ZIndex += value ? 0.001 : -0.001;
                mExpansionAnchor.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }

            mIsExpanded = value;
        }
    }

    /// <summary>
    /// A null argument leaves that line unchanged; an empty string clears it.
    /// </summary>
    public void PopulateLabel(string? line1 = null, string? line2 = null)
    {
        if (line1 is not null)
            mLine1Text.SetText(line1, mStyle);
        if (line2 is not null)
            mLine2Text.SetText(line2, mStyle);
    }

    /// <summary>
    /// A button that is itself a tearoff may be moved. Otherwise, copying is allowed only while no
    /// tearoff of this ButtonType exists in the settings. That case also disables picking the Bcpa.
    /// </summary>
    public virtual void Populate()
    {
        if (mBcpa is null)
            return;

        if (Tearoff is not null)
        {
            mBcpa.Style = mStyles.ButtonControlPickAreaEligibleMoveIneligibleCopy;
            mBcpaIsPickable = true;
            return;
        }

        if (DisplaySettings.Tearoffs.Exists(t => t is ButtonTearoff { Type: var type } && type == Type))
        {
            mBcpa.Style = mStyles.ButtonControlPickAreaIneligibleCopyIneligibleMove;
            mBcpaIsPickable = false;
        }
        else
        {
            mBcpa.Style = mStyles.ButtonControlPickAreaEligibleCopyIneligibleMove;
            mBcpaIsPickable = true;
        }
    }

    /// <summary>
    /// Gets all children of this button.
    /// </summary>
    public virtual IEnumerable<ButtonBase> GetChildren() => [];

    /// <summary>
    /// Outside delete mode, a button that is not yet a tearoff sends a new ButtonTearoff of its
    /// type, so the move acts on a copy.
    /// </summary>
    private void HandleBcpaPicked(bool isEnter)
    {
        if (mDisplayContext.DeletingTearoffs)
        {
            HandleDeletePick(isEnter);
            return;
        }

        EventBus.Publish(this, new TearoffMoveRequested(Root, Tearoff ?? new ButtonTearoff(Type)), EventScope);
    }

    /// <summary>
    /// Delete mode is checked first, so unselectable buttons still take part in tearoff deletion.
    /// </summary>
    private void HandlePick(bool isEnter)
    {
        if (mDisplayContext.DeletingTearoffs)
        {
            HandleDeletePick(isEnter);
            return;
        }

        if (!mIsSelectable)
        {
            EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
            return;
        }

        PickAction.Invoke(isEnter);
    }

    private void HandleDeletePick(bool isEnter)
    {
        // Toolbar control menu buttons and buttons that are not tearoffs can never be deleted.
        if (Type is ButtonType.ToolbarControlMenu || Tearoff is null)
        {
            EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
        }
        else if (isEnter)
        {
            IsPendingDelete = true;
            EventBus.Publish(this, DeleteTearoffsConfirmed.Instance, EventScope);
        }
        else
        {
            // Without isEnter, each pick toggles the mark, so a second pick unmarks the button.
            IsPendingDelete = !IsPendingDelete;
        }
    }

    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence pickPrecedence)
    {
        // In StartInput precedence, both areas see the move regardless of visibility or
        // pickability, and it is never claimed.
        if (pickPrecedence is PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mBcpa?.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);
            mPickArea.HandleMouseMove(e, PickPrecedenceManager.PickPrecedence.StartInput);
            return false;
        }

        if (Root.Visibility is not Visibility.Visible)
        {
            return false;
        }

        if (mBcpaIsPickable)
        {
            // The first area to claim the move wins, so the pick area is not asked once the Bcpa
            // returns true.
            if (mBcpa?.HandleMouseMove(e, pickPrecedence) ?? false) return true;
        }

        if (mIsSelectable && mPickArea.HandleMouseMove(e, pickPrecedence)) return true;

        return false;
    }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence pickPrecedence)
    {
        if (Root.Visibility is not Visibility.Visible)
        {
            return false;
        }

        // Under AltitudeLimitsMenu precedence the button declines every mouse down.
        if (pickPrecedence is PickPrecedenceManager.PickPrecedence.AltitudeLimitsMenu)
        {
            return false;
        }

        if (mBcpaIsPickable)
        {
            if (mBcpa?.HandleMouseDown(e) ?? false) return true;
        }

        if (mPickArea.HandleMouseDown(e)) return true;

        return false;
    }

    public virtual bool HandleMouseUp(CRCMouseEventArgs e)
    {
        // Claims any release inside the root's border area without starting a pick.
        return Root.BorderArea.Contains(e.Location);
    }

    public virtual bool HandleKeyPress(TextInputEventArgs e)
    {
        // Keyboard input is declined by default; subclasses override to take it.
        return false;
    }

    public virtual bool HandleKeyDown(KeyEventArgs e)
    {
        return false;
    }
}
