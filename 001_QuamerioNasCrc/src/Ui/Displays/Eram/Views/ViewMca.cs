/*
 * Draws a movable view with a scrolling preview area, a cursor overlay, a separator and a feedback
 * area, all filled from an IMcaManager. HandleEvent(McaUpdateRequested) does a full rebuild: it
 * rewraps the preview text into mPreviewAreaTextFragments, moves TopLine so the cursor is visible,
 * copies just the visible lines into the preview Text, resizes and refills the feedback area, then
 * asks for a redraw. Render only re-slices when the scroll manager reports a change, such as from
 * the scroll pick areas, and then moves the cursor into view rather than the view to the cursor.
 * SetTopLine keeps the scroll manager and the display context's top line in step, and
 * PopulatePreviewAreaTextBlock publishes the bottom line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Input;
using System.Text;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewMca: MovableViewBase, IDisposable
{
    public const int MAX_PA_LINES_30_WIDTH = 34;
    public const int MAX_PA_LINES_50_WIDTH = 30;
    
    private const int MIN_PA_LINES = 2;
    /// <summary>
    /// While the feedback area is empty, the preview area shows at least this many lines, and a
    /// preview with this many lines or more hides the feedback area entirely.
    /// </summary>
    private const int MAX_PA_LINES_EMPTY_FA = 6;
    private const int MIN_FA_LINES = 4;
    /// <summary>
    /// The preview text, cursor overlay and feedback text all share this spacing and padding, so
    /// the cursor glyph lands on the same rows and columns as the preview characters.
    /// </summary>
    private const int LINE_SPACING = 6;
    private const int PADDING_X = 7;

    private const int BORDER_WIDTH = 1;
    private const int SEPARATOR_WIDTH = 1;
    
    private McaViewSettings ViewSettings => DisplaySettings.McaViewSettings;

    private readonly List<EramTextFragment> mPreviewAreaTextFragments = new();
    private readonly Text mPreviewAreaText;
    private readonly Text mCursor;
    
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly LineScrollManager mScrollManager;
    
    private readonly HorizontalLine mSeparatorLine;
    private readonly Text mFeedbackAreaText;

    private readonly IMcaManager mMcaManager;
    private bool mIsDisposed;
    /// <summary>
    /// Display line count recorded at the last rewrap, so HandleEvent can tell whether the visible
    /// height has since changed.
    /// </summary>
    private int mPaLinesAtCalculation;

    /// <summary>
    /// With PreviewAreaLines 2, an empty feedback area gives Max(2, 6) = 6 visible lines and a
    /// non-empty one gives 2.
    /// </summary>
    private int PreviewAreaDisplayLines => mMcaManager.FeedbackAreaIsEmpty ? 
        Math.Max(ViewSettings.PreviewAreaLines, MAX_PA_LINES_EMPTY_FA) : ViewSettings.PreviewAreaLines;
    /// <summary>
    /// Only line-ending fragments add a line and the last line has no ending, hence the +1: three
    /// fragments with two line endings make 3 lines, and an empty list still counts as 1.
    /// </summary>
    private int PreviewAreaTotalLines => mPreviewAreaTextFragments.Count(f => f.AddNewLineToEnd) + 1;
    
    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => DisplayPrecedenceManager.DisplayPrecedence.McaView;

    protected override PickPrecedenceManager.PickPrecedence PickPrecedence => PickPrecedenceManager.PickPrecedence.McaView;

    /// <summary>
    /// The position is kept in the settings object, so dragging the view updates
    /// McaViewSettings.Location.
    /// </summary>
    protected override AnchoredLocation Location {
        get => ViewSettings.Location;
        set => ViewSettings.Location = value;
    }

    /// <summary>
    /// Declutter levels 3 and above hide the view and make it ignore mouse input.
    /// </summary>
    protected override bool IsVisible => DisplaySettings.DeclutterLevel < 3;

    public ViewMca(EramDisplayContext displayContext, ISoundManager soundManager, IStyleManager styleManager,
        IAutoRepeatManager autoRepeatManager, IMcaManager mcaManager) : base(styleManager.McaViewMoveFrame, displayContext, soundManager, styleManager, new Column())
    {
        // The scroll manager uses this view's event scope.
        mScrollManager = new LineScrollManager(EventScope);
        mMcaManager = mcaManager;
        
        mRoot.Border = new Border(BORDER_WIDTH, mStyles.McaViewBorder);
        mRoot.Style = mStyles.McaViewPreviewAreaFeedbackAreaText;
        
        Row previewAreaRow = new Row();

        mPreviewAreaText = new Text("", mStyles.McaViewPreviewAreaFeedbackAreaText)
        {
            VerticalAlignment = VerticalAlignment.Top,
            Padding = new Padding(3, PADDING_X),
            LineSpacing = LINE_SPACING,
            MinHeight = new VerticalMeasurement(MIN_PA_LINES, mStyles.McaViewPreviewAreaFeedbackAreaText, LINE_SPACING),
            MinWidth = new HorizontalMeasurement(ViewSettings.Width, mStyles.McaViewPreviewAreaFeedbackAreaText)
        };
        previewAreaRow.Children.Add(mPreviewAreaText);

        // Positioned absolutely so it overlays the preview text instead of taking space in the
        // row; its text is rebuilt on every Render.
        mCursor = new Text("_", mStyles.McaViewOverstrikeCursorSymbol)
        {
            Padding = new Padding(3, PADDING_X),
            LineSpacing = LINE_SPACING,
            Position = Position.Absolute
        };
        previewAreaRow.Children.Add(mCursor);
        
        // Sits in the same row as the preview text and drives mScrollManager, with
        // autoRepeatManager passed through for held clicks.
        mScrollPickAreas = new ScrollPickAreas(mStyles.McaViewScrollBarsDeemphasized,
            mStyles.McaViewScrollBarsEmphasized, mStyles.CursorSelectionEmphasis, mScrollManager, autoRepeatManager);
        previewAreaRow.Children.Add(mScrollPickAreas);
        
        mRoot.Children.Add(previewAreaRow);
        
        mSeparatorLine = new HorizontalLine(mStyles.McaViewPreviewAreaFeedbackAreaSeparatorLine, SEPARATOR_WIDTH);
        mRoot.Children.Add(mSeparatorLine);

        mFeedbackAreaText = new Text("", mStyles.McaViewPreviewAreaFeedbackAreaText)
        {
            VerticalAlignment = VerticalAlignment.Top,
            Padding = new Padding(3, PADDING_X),
            LineSpacing = LINE_SPACING,
            MinHeight = new VerticalMeasurement(MIN_FA_LINES, mStyles.McaViewPreviewAreaFeedbackAreaText, LINE_SPACING),
            MinWidth = new HorizontalMeasurement(ViewSettings.Width, mStyles.McaViewPreviewAreaFeedbackAreaText)
        };
        mRoot.Children.Add(mFeedbackAreaText);

        EventBus.Register(this, EventScope);
    }

    public void HandleEvent(McaUpdateRequested e)
    {
        // Re-applied on every update so a changed Width setting resizes both text areas.
        mPreviewAreaText.MinWidth = new HorizontalMeasurement(ViewSettings.Width, mStyles.McaViewPreviewAreaFeedbackAreaText);
        mFeedbackAreaText.MinWidth = new HorizontalMeasurement(ViewSettings.Width, mStyles.McaViewPreviewAreaFeedbackAreaText);

        // Syncs the scroll manager with the line counts from before the rewrap, so the bottom
        // check below compares against the old layout; the returned flag is not needed here.
        mScrollManager.QueryScrollStateChanged(PreviewAreaTotalLines, PreviewAreaDisplayLines, false);
        
        //check if we need to scroll to bottom
        if (mPaLinesAtCalculation != PreviewAreaDisplayLines && //our lines just changed 
            mScrollManager.TopLine + mPaLinesAtCalculation == PreviewAreaTotalLines) //we were previously at the bottom
        {
            ScrollBottomLineIntoView();
        }
        // The rewrap must come before ScrollCursorIntoView, which reads the new totals, and the
        // slice must come after it so it uses the final TopLine.
        UpdatePreviewAreaText(); //update lines & populate list of fragments
        
        ScrollCursorIntoView(); //ensure the scroll position works with the new pa size
        PopulatePreviewAreaTextBlock(); //populate the text block with the appropriate fragments

        // Visibility and minimum height are set before the feedback text is replaced.
        ResizeFeedbackArea();
        mFeedbackAreaText.SetText(GetFeedbackAreaTextFragments());
        
        EventBus.Publish(this, DisplayUpdateRequested.Instance, EventScope);
    }

    public override void Render()
    {
        if (!IsVisible) return;
        // The scroll state only changes here when something other than HandleEvent moved it, such
        // as the scroll pick areas; the slice is then refreshed and the cursor is dragged into the
        // new window.
        if (mScrollManager.QueryScrollStateChanged(PreviewAreaTotalLines, PreviewAreaDisplayLines, false))
        {
            PopulatePreviewAreaTextBlock();
            PushCursorIntoView();
        }

        mCursor.SetText(GetCursorFragments());
        base.Render();
    }

    /// <summary>
    /// Steps the manager's cursor one line at a time until CursorLine lies within TopLine to
    /// TopLine + PreviewAreaDisplayLines - 1, leaving TopLine unchanged.
    /// </summary>
    private void PushCursorIntoView()
    {
        while (mMcaManager.CursorLine < mScrollManager.TopLine) mMcaManager.MoveCursorDown();
        while (mMcaManager.CursorLine >= mScrollManager.TopLine + PreviewAreaDisplayLines) mMcaManager.MoveCursorUp();
    }
    
    private void ScrollCursorIntoView()
    {
        //if we're scrolled down, check if we've just gotten more lines to fill
        if (PreviewAreaTotalLines >= PreviewAreaDisplayLines && 
            mScrollManager.TopLine > PreviewAreaTotalLines - PreviewAreaDisplayLines)
        {
            ScrollBottomLineIntoView();
        }
        
        if (mMcaManager.CursorLine < mScrollManager.TopLine)
        {
            SetTopLine(mMcaManager.CursorLine);
        }
        else if (mMcaManager.CursorLine >= mScrollManager.TopLine + PreviewAreaDisplayLines)
        {
            SetTopLine(mMcaManager.CursorLine - PreviewAreaDisplayLines + 1);
        }
    }

    private void ScrollBottomLineIntoView()
    {
        // Clamped at 0 because text shorter than the view gives a negative value: 3 total lines
        // with 6 visible would otherwise be -3.
        SetTopLine(Math.Max(0, PreviewAreaTotalLines - PreviewAreaDisplayLines));
    }

    /// <summary>
    /// Every top-line change goes through here so the display context's PreviewAreaTopLine never
    /// differs from the scroll manager's TopLine.
    /// </summary>
    private void SetTopLine(int topLine)
    {
        mScrollManager.SetTopLine(topLine);
        mDisplayContext.PreviewAreaTopLine = topLine;
    }
    
    private void UpdatePreviewAreaText()
    {
        // Recorded before the rebuild, which is the value the next HandleEvent compares against.
        mPaLinesAtCalculation = PreviewAreaDisplayLines;
        
        mPreviewAreaTextFragments.Clear();
        mPreviewAreaTextFragments.AddRange(GetPreviewAreaTextFragments());
        
        //add an additional line to the end if we've got an empty one (why does eram do this?)
        if (mPreviewAreaTextFragments.Count != 0)
        {
            // When the last line exactly fills Width, for example 30 characters at width 30, it is
            // ended and an empty fragment is appended, adding one line to PreviewAreaTotalLines.
            if (mPreviewAreaTextFragments[^1].Text.Length == ViewSettings.Width)
            {
                mPreviewAreaTextFragments[^1].AddNewLineToEnd = true;
                mPreviewAreaTextFragments.Add(new("", mStyles.McaViewPreviewAreaFeedbackAreaText));
            }
        }
    }
    
    private List<EramTextFragment> GetPreviewAreaTextFragments()
    {
        // The manager's preview text is split into lines at Width, each line becomes a fragment in
        // the shared text style, and the fragments are wrapped at that width; their line-ending
        // flags then define the line count.
        return TextWrapper.WrapFragments(TextWrapper.SplitWordAcrossLines(mMcaManager.PreviewArea, ViewSettings.Width)
            .Select(l => new EramTextFragment(l, mStyles.McaViewPreviewAreaFeedbackAreaText)).ToList(),
            ViewSettings.Width);
    }

    private void ResizeFeedbackArea()
    {
        //there is special handling in eram for wider areas, but i dont know how they do it, so id rather this
        if (mMcaManager.FeedbackAreaIsEmpty && PreviewAreaTotalLines >= MAX_PA_LINES_EMPTY_FA)
        {
            mSeparatorLine.Visibility = Visibility.Collapsed;
            mFeedbackAreaText.Visibility = Visibility.Collapsed;
        }
        else
        {
            mSeparatorLine.Visibility = Visibility.Visible;
            mFeedbackAreaText.Visibility = Visibility.Visible;
        }
        
        // An empty feedback area shrinks by one line for each preview line beyond 2: 3 preview
        // lines give a minimum of 4 - 1 = 3, 5 give 1, and 6 or more give Max(-0, 0) = 0.
        // Otherwise it keeps its 4-line minimum.
        if (mMcaManager.FeedbackAreaIsEmpty && PreviewAreaTotalLines > MIN_PA_LINES)
        {
            var newFaMinLines = Math.Max(MIN_FA_LINES - (PreviewAreaTotalLines - MIN_PA_LINES), 0);
            mFeedbackAreaText.MinHeight = new VerticalMeasurement(newFaMinLines, mStyles.McaViewPreviewAreaFeedbackAreaText, LINE_SPACING);
        }
        else
        {
            mFeedbackAreaText.MinHeight = new VerticalMeasurement(MIN_FA_LINES, mStyles.McaViewPreviewAreaFeedbackAreaText, LINE_SPACING);
        }
    }
    
    private List<EramTextFragment> GetFeedbackAreaTextFragments()
    {
        var fragments = new List<EramTextFragment>();

        // The X or check mark plus a space is added only when the feedback area is not empty, with
        // error feedback choosing the X mark and its style.
        if (!mMcaManager.FeedbackAreaIsEmpty)
        {
            if (mMcaManager.FeedbackIsError)
                fragments.Add(new(EramChar.XMark_ExclamationMark.ToCharString() + " ",  mStyles.McaFeedbackAreaXMark));
            else
                fragments.Add(new(EramChar.CheckMark_Period.ToCharString() + " ", mStyles.McaFeedbackAreaCheckMark));
            
        }
        
        foreach (string line in mMcaManager.FeedbackArea)
        {
            // Each feedback line uses the same trailing constructor flags as the per-line
            // fragments in GetCursorFragments.
            fragments.Add(new(line, mStyles.McaViewPreviewAreaFeedbackAreaText, null, null, null, false, true));
        }
        
        return TextWrapper.WrapFragments(fragments, ViewSettings.Width, true);
    }

    private void PopulatePreviewAreaTextBlock()
    {
        var textFragments = new List<EramTextFragment>();
        var lines = 0;
        foreach (var fragment in mPreviewAreaTextFragments)
        {
            if (lines >= mScrollManager.TopLine) textFragments.Add(fragment);
            if (fragment.AddNewLineToEnd) lines++;
            
            if (lines >= mScrollManager.TopLine + PreviewAreaDisplayLines)
            {
                lines--;
                break;
            }
        }

        // When the walk runs to the end without breaking, lines equals the number of line endings,
        // which is the index of the last line.
        mDisplayContext.PreviewAreaBottomLine = lines;
        mPreviewAreaText.SetText(textFragments);
    }

    private List<EramTextFragment> GetCursorFragments()
    {
        var cursorStyle = mMcaManager.IsInsertMode ? mStyles.McaViewInsertCursorSymbol : mStyles.McaViewOverstrikeCursorSymbol;
        var fragments = new List<EramTextFragment>();
        
        //add an empty line for each line down the cursor is
        for (var i = 0; i < mMcaManager.CursorLine - mScrollManager.TopLine; i++) fragments.Add(new("", cursorStyle, null, null, null, false, true));
        
        //determine width of cursor
        var cursorChar = mMcaManager.IsInsertMode ? 
            EramChar.UpDownArrow.ToChar() : '_';
        var cursor = new StringBuilder();
        //we need to add spaces for each column down the cursor is
        cursor.Append(' ', mMcaManager.CursorColumn);
        cursor.Append(cursorChar);
        
        fragments.Add(new(cursor.ToString(), cursorStyle, null, null, null, false, false));

        return fragments;
    }

    /// <summary>
    /// An active drag bypasses every filter below, so the drag continues through base handling even
    /// when the view is hidden or the click falls outside it.
    /// </summary>
    public override bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        //dragging is a special case
        if (mIsMoving) return base.HandleMouseDown(e, precedence, id);
        
        if (!IsVisible) return false;
        if (precedence != PickPrecedence) return false;
        if (!e.Button.IsTbpOrTbe()) return false;
        if (!mViewBoundingBox.Contains(e.Location)) return false;
        
        //check if we're scrolling
        if (mScrollPickAreas.HandleMouseDown(e)) return true;
        
        //handle moving
        if (e.Button == MouseButton.Left)
        {
            StartMove();
            return true;
        }

        //open menu
        if (e.Button == MouseButton.Middle)
        {
            EventBus.Publish(this, new MenuRequested(MenuType.McaView, mRoot), EventScope);
        }

        // Any other button that passed the filters is still consumed.
        return true;
    }

    /// <summary>
    /// While no drag is in progress, only the scroll pick areas react to movement.
    /// </summary>
    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string id)
    {
        //dragging is a special case
        if (mIsMoving) return base.HandleMouseMove(e, precedence, id);
        
        if (!IsVisible) return false;
        //check if we're scrolling
        return mScrollPickAreas.HandleMouseMove(e, precedence);
    }

    /// <summary>
    /// The unregister runs only on explicit disposal, and the flag makes any later call do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed) return;
        
        if (disposing) EventBus.Unregister(this);

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
