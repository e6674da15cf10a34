using System.Drawing;
using Avalonia.Input;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

/// <summary>
/// A menu opened from a field of a full data block. It opens beside the block with the picked
/// field at its anchor row, moves the cursor onto its current value, and closes on a pick outside
/// it or on Escape.
/// </summary>
public abstract class BaseFdbMenu : LocatedViewBase, IEramInputSink, IDisposable
{
    private const int CURSOR_SHIFT = 2;

    private readonly FdbMenuType mMenuType;
    private bool mIsDisposed;
    private bool mRepositionCursor;

    protected readonly Column mContents;
    protected FdbRenderObject mFdb = null!;
    protected bool mRealign;

    protected BaseFdbMenu(FdbMenuType menuType, EramDisplayContext displayContext, IStyleManager styleManager)
        : base(displayContext, styleManager, new Column { HeightGrow = 0 })
    {
        mMenuType = menuType;
        mContents = (Column)mRoot;
        mContents.MinWidth = new HorizontalMeasurement(10, mStyles.FdbMenuCurrentValue, 0);

        EventBus.Register(this, EventScope);
    }

    protected override DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence => DisplayPrecedenceManager.DisplayPrecedence.DataBlockMenus;

    public void HandleEvent(FdbMenuRequested evt)
    {
        if (evt.FdbMenuType != mMenuType)
        {
            IsVisible = false;
            return;
        }

        mFdb = evt.Fdb;
        if (!OnOpen())
            return;

        mRealign = true;
        mRepositionCursor = true;
        IsVisible = true;
    }

    /// <summary>
    /// Fills the menu for mFdb; returns false when it cannot open for that data block.
    /// </summary>
    protected abstract bool OnOpen();

    /// <summary>
    /// Distance from the top of the menu to the row that lines up with the picked field.
    /// </summary>
    protected virtual int GetYOffset() => mContents.Border.Width;

    protected abstract Point GetCursorRepositionPoint();

    protected Point ShiftCursorRepositionPoint(Point point) => new(point.X + CURSOR_SHIFT, point.Y);

    protected virtual List<Node> GetMouseEventNodes() => [];

    private Rectangle GetAnchorField() => mMenuType switch
    {
        FdbMenuType.Altitude => mFdb.AltitudeFieldBounds,
        FdbMenuType.Speed => mFdb.SpeedFieldBounds,
        FdbMenuType.Heading => mFdb.HeadingFieldBounds,
        _ => mFdb.FreeTextFieldBounds
    };

    public override void Render()
    {
        if (!IsVisible)
            return;

        if (mRealign)
        {
            // The layout is measured first so the row offset is known before placing the menu.
            mContents.Calculate(Engine);
            mContents.CalculateGrowth(0, 0);
            var field = GetAnchorField();
            if (field.IsEmpty)
                field = mFdb.DwellBoxBounds;

            var topLeft = new Point(mFdb.DwellBoxBounds.Right, field.Top + field.Height / 2 - GetYOffset());
            mLocationOptions.Clear();
            mLocationOptions.Add(new(new AnchoredLocation(topLeft, Anchor.TopLeft), Anchor.TopLeft));
            mRealign = false;
        }

        base.Render();

        if (mRepositionCursor)
        {
            GCursor.Position = Engine.PointToScreen(GetCursorRepositionPoint());
            mRepositionCursor = false;
        }
    }

    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (!IsVisible || precedence != PickPrecedenceManager.PickPrecedence.DataBlockMenus)
            return false;

        return GetMouseEventNodes().Count(n => n.HandleMouseMove(e, precedence)) > 0 || mRoot.BorderArea.Contains(e.Location);
    }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence, string? id)
    {
        if (!IsVisible)
            return false;

        // A pick outside the menu closes it and still reaches what lies beneath.
        if (!mRoot.BorderArea.Contains(e.Location))
        {
            IsVisible = false;
            return false;
        }

        if (precedence != PickPrecedenceManager.PickPrecedence.DataBlockMenus)
            return false;

        if (e.Button.IsTbpOrTbe() && GetMouseEventNodes().Any(n => n.HandleMouseDown(e)))
            return true;

        EventBus.Publish(this, new EramCursorChangeRequested(CursorType.InvalidSelection), EventScope);
        return true;
    }

    public virtual bool HandleKeyDown(KeyEventArgs e)
    {
        if (!IsVisible)
            return false;

        if (e.Key == Key.Escape)
            IsVisible = false;

        return true;
    }

    public virtual bool HandleKeyPress(TextInputEventArgs e) => IsVisible;

    public bool HandleKeyUp(KeyEventArgs e) => IsVisible;

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
            EventBus.Unregister(this);

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
