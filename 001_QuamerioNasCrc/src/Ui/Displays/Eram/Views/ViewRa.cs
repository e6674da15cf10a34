/*
 * A movable response-area window that shows text delivered by ResponseAreaUpdateRequested events.
 * Incoming text is split into fragments, wrapped to the configured width, capped to MAX_LINES and
 * scrolled back to the top. Render asks the LineScrollManager about the current line count and a
 * ten-line window, and rebuilds the visible text only when that query returns true. Mouse input
 * goes to the scroll pick areas first; otherwise a left click moves the view and a middle click
 * requests its menu. The view is hidden at declutter level 3 and above.
 */
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.TextElements;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Scroll;
using Quamerio.Nas.Crc.Ui.Sounds;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

public class ViewRa : MovableViewBase, IDisposable
{
    private const int MIN_LINES = 4;
    private const int MAX_LINES = 300;
    private const int BORDER_WIDTH = 1;
    private const int PADDING_X = 7;
    /// <summary>
    /// Used both for the text's line spacing and in its minimum-height measurement, so the two stay
    /// consistent.
    /// </summary>
    private const int LINE_SPACING = 6;

    private readonly Text mText;
    private readonly ScrollPickAreas mScrollPickAreas;
    private readonly LineScrollManager mScrollManager;
    private bool mIsDisposed;
    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => DisplayPrecedenceManager.DisplayPrecedence.ResponseAreaView;
    protected override PickPrecedenceManager.PickPrecedence PickPrecedence => PickPrecedenceManager.PickPrecedence.ResponseAreaView;

    private ResponseAreaViewSettings ViewSettings => DisplaySettings.ResponseAreaViewSettings;

    // # of lines based on what we know, will be incorrect by up to 1 if last fragment was a newline
    private int TotalLines => 1 + mTextFragments.Count(f => f.AddNewLineToEnd);

    protected override AnchoredLocation Location
    {
        get => ViewSettings.Location;
        set => ViewSettings.Location = value;
    }

    protected override bool IsVisible => DisplaySettings.DeclutterLevel < 3;

    private readonly List<EramTextFragment> mTextFragments = new();
    private const int MAX_DISPLAYED_LINES = 10;

    public ViewRa(EramDisplayContext displayContext, ISoundManager soundManager, IStyleManager styleManager, IAutoRepeatManager autoRepeatManager) : base(styleManager.ResponseAreaMoveFrame, displayContext, soundManager, styleManager, new Row())
    {
        // The scroll manager is shared with the scroll pick areas, which drive it, while Render
        // queries it.
        mScrollManager = new LineScrollManager(EventScope);

        mRoot.Border = new Border(BORDER_WIDTH, mStyles.ResponseAreaViewBorder);
        mRoot.Style = mStyles.ResponseAreaViewBody;
        mText = new Text("", mStyles.ResponseAreaViewBody)
        {
            VerticalAlignment = VerticalAlignment.Top,
            Padding = new Components.Attributes.Padding(3, PADDING_X),
            MinHeight = new VerticalMeasurement(MIN_LINES, mStyles.ResponseAreaViewBody, LINE_SPACING), // Must be able to accommodate a 10.5pt font size
            LineSpacing = LINE_SPACING
        };
        mRoot.Children.Add(mText);
        mScrollPickAreas = new ScrollPickAreas(mStyles.ResponseAreaViewScrollBarsDeemphasized, mStyles.ResponseAreaViewScrollBarsEmphasized, mStyles.CursorSelectionEmphasis, mScrollManager,
            autoRepeatManager);
        mRoot.Children.Add(mScrollPickAreas);

        EventBus.Register(this, EventScope);
    }

    /// <summary>
    /// The order matters: content is replaced, capped, and only then scrolled to the top, so
    /// TopLine never points past the end of the new, possibly shorter, text.
    /// </summary>
    public void HandleEvent(ResponseAreaUpdateRequested evt)
    {
        mTextFragments.Clear();
        mTextFragments.AddRange(BuildTextFragments(evt.Text));
        CapTotalLines();
        mScrollManager.ScrollToTop();
    }

    public override void Render()
    {
        if (!IsVisible)
        {
            return;
        }

        if (mScrollManager.QueryScrollStateChanged(TotalLines, MAX_DISPLAYED_LINES, false))
        {
            PopulateTextBlock();
        }

        // Reapplied every frame so a width change takes effect immediately. Text wrapping,
        // however, uses the width that was in effect when the fragments were built.
        mText.MinWidth = new HorizontalMeasurement(ViewSettings.Width, mStyles.ResponseAreaViewBody);
        base.Render();
    }

    /// <summary>
    /// Removing carriage returns makes CRLF and LF input split the same way. The last constructor
    /// argument is true only for the final chunk of each source line, which marks that line's end.
    /// The result is then wrapped to ViewSettings.Width.
    /// </summary>
    private List<EramTextFragment> BuildTextFragments(string rawString)
    {
        rawString = rawString.Replace("\r", "");
        var lines = rawString.Split("\n");

        var fragments = new List<EramTextFragment>();
        foreach (var line in lines)
        {
            var chunks = TextWrapper.SplitRawString(line);
            for (var i = 0; i < chunks.Length; i++)
            {
                var chunk = chunks[i];
                fragments.Add(
                    new EramTextFragment(chunk, mStyles.ResponseAreaViewBody, null, null, null, false, i == chunks.Length - 1));
            }
        }

        return TextWrapper.WrapFragments(fragments, ViewSettings.Width, true);
    }

    private void PopulateTextBlock()
    {
        var fragments = new List<EramTextFragment>();

        var currentLine = 0;
        foreach (var fragment in mTextFragments)
        {
            if (currentLine >= mScrollManager.TopLine)
            {
                fragments.Add(fragment);
            }

            if (fragment.AddNewLineToEnd)
            {
                currentLine++;
            }

            if (currentLine >= mScrollManager.TopLine + MAX_DISPLAYED_LINES)
            {
                break;
            }
        }

        mText.SetText(fragments);
    }

    /// <summary>
    /// Cap the message length to MAX_LINES to prevent the memory leak
    /// </summary>
    private void CapTotalLines()
    {
        if (mTextFragments.Count(f => f.AddNewLineToEnd) + 1 < MAX_LINES)
        {
            return;
        }

        var currentLine = 1; // Ensure we include at least one line
        var cappedTextFragments = new List<EramTextFragment>();
        foreach (var fragment in mTextFragments)
        {
            cappedTextFragments.Add(fragment);
            if (fragment.AddNewLineToEnd)
            {
                currentLine++;
            }

            if (currentLine > MAX_LINES)
            {
                break;
            }
        }

        // The last kept fragment receives the end marker, so a capped message visibly ends in an
        // asterisk.
        cappedTextFragments[^1].Text = TruncateLine(cappedTextFragments[^1].Text);

        mTextFragments.Clear();
        mTextFragments.AddRange(cappedTextFragments);
    }

    /// <summary>
    /// Truncates the current line's text and indicates the end of the display with an asterisk
    /// </summary>
    private string TruncateLine(string text)
    {
        if (text.Length == ViewSettings.Width)
        {
            text = text[..^1]; // Truncate the text by 1 extra character if we'll append the asterisk
        }

        text += "*";
        return text;
    }

    /// <summary>
    /// While the view is being moved, the base class takes every move. At StartInput precedence the
    /// scroll areas still see the move but false is returned, so other handlers also receive it. At
    /// any other precedence, only this view's own precedence is handled.
    /// </summary>
    public override bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (!IsVisible)
        {
            return false;
        }

        if (mIsMoving)
        {
            return base.HandleMouseMove(e, precedence, id);
        }

        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            mScrollPickAreas.HandleMouseMove(e, precedence);
            return false;
        }

        if (precedence != PickPrecedence)
        {
            return false;
        }

        if (mScrollPickAreas.HandleMouseMove(e, precedence))
        {
            return true;
        }

        return base.HandleMouseMove(e, precedence, id);
    }

    /// <summary>
    /// A press is handled only at this view's precedence, with a TBP or TBE button, and inside the
    /// view's bounding box. Scroll areas get the first chance at it. Any other qualifying press is
    /// still consumed by returning true.
    /// </summary>
    public override bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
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

        if (!e.Button.IsTbpOrTbe())
        {
            return false;
        }

        if (!mViewBoundingBox.Contains(e.Location))
        {
            return false;
        }

        if (mScrollPickAreas.HandleMouseDown(e))
        {
            return true;
        }

        if (e.Button == MouseButton.Left)
        {
            StartMove();
            return true;
        }

        if (e.Button == MouseButton.Middle)
        {
            EventBus.Publish(this, new MenuRequested(MenuType.ResponseAreaView, mRoot), EventScope);
        }

        return true;
    }

    protected virtual void Dispose(bool disposing)
    {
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

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Width is a character count: it drives wrapping, the minimum width, and the length check in
/// TruncateLine.
/// </summary>
public class ResponseAreaViewSettings : ViewMenuSettingsBase
{
    public override AnchoredLocation Location { get; set; } = new(new System.Drawing.Point(395, 1), Anchor.BottomLeft);
    public int Width { get; set; } = 25;
    public int FontSize { get; set; } = 2;
    public int Brightness { get; set; } = 80;
}
