/*
 * Base of the display component tree. Each node holds children, size rules, style and input hooks,
 * and lays itself out in three passes. Render runs Calculate to measure bottom-up, and subclasses
 * finish it with CalculateSize. It then runs CalculateGrowth to hand spare space down by grow
 * points. Finally it places the root against the screen and calls InternalRender, which sets
 * Location on each node and draws recursively. BorderArea and ContentArea come from Location and
 * TotalSize, so they hold only after those passes. Mouse handlers test BorderArea to set hover and
 * fire PickAction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Input;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public abstract class Node
{
    /// <summary>
    /// Offset added to the zIndex passed in at render time.
    /// </summary>
    private double mZIndex;

    /// <summary>
    /// Spare content space beyond what the children need. CalculateSize seeds it from the
    /// MinWidth/MinHeight shortfall, CalculateGrowth adds the parent's share, and the sum is split
    /// among the children.
    /// </summary>
    protected int mAvailableGrowWidth;
    protected int mAvailableGrowHeight;

    protected Node()
    {
    }

    public List<Node> Children { get; } = [];

    public Point Location { get; protected set; }

    public Size TotalSize { get; protected set; }

    public HorizontalAlignment HorizontalAlignment { get; set; }

    public VerticalAlignment VerticalAlignment { get; set; }

    public HorizontalAlignment AbsoluteHorizontalAlignment { get; set; }

    public VerticalAlignment AbsoluteVerticalAlignment { get; set; }

    public Position Position { get; set; } = Position.Relative;

    public double ZIndex
    {
        get => mZIndex;
        set => SetZIndex(value);
    }

    public HorizontalMeasurement MinWidth { get; set; }

    public VerticalMeasurement MinHeight { get; set; }

    public Padding Padding { get; set; } = new();

    public Margin Margin { get; set; } = new();

    public Border Border { get; set; } = new(0);

    public int WidthGrow { get; set; }

    public int HeightGrow { get; set; }

    public Style Style { get; set; }

    public Action<bool> PickAction { get; set; }

    public bool IsHovering { get; protected set; }

    public Visibility Visibility { get; set; }

    /// <summary>
    /// BorderArea removes only the margin. ContentArea also removes the border on both sides and
    /// the padding. With width 100, margins 5/5, border 2 and padding 3/3, BorderArea is 90 wide
    /// and ContentArea 80.
    /// </summary>
    public virtual Rectangle BorderArea => new(Location.X + Margin.Left, Location.Y + Margin.Top, TotalSize.Width - Margin.Right - Margin.Left, TotalSize.Height - Margin.Bottom - Margin.Top);

    public Point Center => BorderArea.GetCenter();

    protected Rectangle ContentArea =>
        new(
            Location.X + Margin.Left + Border.Width + Padding.Left,
            Location.Y + Margin.Top + Border.Width + Padding.Top,
            TotalSize.Width - Margin.Right - Border.Width - Padding.Right - Padding.Left - Border.Width - Margin.Left,
            TotalSize.Height - Margin.Bottom - Border.Width - Padding.Bottom - Padding.Top - Border.Width - Margin.Top);

    /// <summary>
    /// Collapsed children take no space. Other non-Visible states keep their space but do not draw.
    /// </summary>
    protected IEnumerable<Node> ImpactingChildren => Children.Where(c => c.Visibility != Visibility.Collapsed);

    protected IEnumerable<Node> ImpactingRelativeChildren => ImpactingChildren.Where(c => c.Position == Position.Relative);

    protected IEnumerable<Node> ImpactingAbsoluteChildren => ImpactingChildren.Where(c => c.Position == Position.Absolute);

    private void SetZIndex(double value)
    {
        // Setting ZIndex moves every descendant's stored value by the same amount. Raising a
        // parent from 1 to 3 moves a child at 2 to 4.
        var change = value - mZIndex;

        mZIndex = value;

        GetAllChildren().ToList().ForEach(c => c.mZIndex += change);
    }

    private IEnumerable<Node> GetAllChildren()
    {
        // Returns all descendants, direct children first and then deeper levels.
        return Children.Concat(Children.SelectMany(c => c.GetAllChildren()));
    }

    public void Render(DisplayEngine engine, double zIndex, AnchoredLocation location)
    {
        // Measuring and growth must come first because GetAdjustedLocation uses TotalSize.
        Calculate(engine);
        CalculateGrowth(0, 0);
        var adjusted = GetAdjustedLocation(new DrawAnchoredLocation(location, location.Anchor), engine);
        InternalRender(adjusted, engine, zIndex);
    }

    public void Render(DisplayEngine engine, double zIndex, List<DrawAnchoredLocation> locationOptions)
    {
        Calculate(engine);
        CalculateGrowth(0, 0);
        // The first option that fits horizontally wins. If none fits, Find returns null and the
        // first option is used, so an empty list throws.
        var location = locationOptions.Find(l => LocationIsOnScreenHorizontally(l, engine)) ?? locationOptions[0];
        var adjusted = GetAdjustedLocation(location, engine);
        // Only the vertical position is clamped onto the screen. The chosen horizontal position is
        // kept.
        var movedY = VerticallyMoveLocationOntoScreen(adjusted, engine);
        InternalRender(movedY, engine, zIndex);
    }

    /// <summary>
    /// Works in two steps. First, Anchor names the screen corner the point is measured from; Anchor
    /// BottomRight with (10,20) on an 800x600 screen gives (790,580). Then DrawAnchor names which
    /// corner of the node goes on that point. Right and bottom cases subtract the full TotalSize,
    /// while left and top cases add the margin instead.
    /// </summary>
    private Point GetAdjustedLocation(DrawAnchoredLocation drawLocation, DisplayEngine engine)
    {
        // Adjust for screen size
        var location = drawLocation.Location.Anchor switch
        {
            Anchor.TopRight => new Point(engine.Size.Width - drawLocation.Location.Location.X, drawLocation.Location.Location.Y),
            Anchor.BottomRight => new Point(engine.Size.Width - drawLocation.Location.Location.X, engine.Size.Height - drawLocation.Location.Location.Y),
            Anchor.BottomLeft => new Point(drawLocation.Location.Location.X, engine.Size.Height - drawLocation.Location.Location.Y),
            _ => drawLocation.Location.Location,
        };

        // Adjust to draw from
        return drawLocation.DrawAnchor switch
        {
            Anchor.TopRight => new Point(location.X - TotalSize.Width, location.Y + Margin.Top),
            Anchor.BottomRight => new Point(location.X - TotalSize.Width, location.Y - TotalSize.Height),
            Anchor.BottomLeft => new Point(location.X + Margin.Left, location.Y - TotalSize.Height),
            _ => new Point(location.X + Margin.Left, location.Y + Margin.Top),
        };
    }

    private bool LocationIsOnScreenHorizontally(DrawAnchoredLocation location, DisplayEngine engine)
    {
        var adjusted = GetAdjustedLocation(location, engine);
        // The comparisons are strict, so a node touching x = 0 or the right edge counts as off
        // screen.
        return adjusted.X + TotalSize.Width < engine.Size.Width && adjusted.X > 0;
    }

    private Point VerticallyMoveLocationOntoScreen(Point location, DisplayEngine engine)
    {
        // Overflow at the top is fixed first. A node taller than the screen therefore starts at 0
        // and overflows the bottom.
        if (location.Y < 0)
        {
            return new Point(location.X, 0);
        }

        var spaceLeft = engine.Size.Height - (location.Y + TotalSize.Height);
        if (spaceLeft >= 0)
        {
            return location;
        }

        // spaceLeft is negative here and lifts the node by its overflow. On a screen 600 high, Y
        // 550 with height 100 gives -50, so Y becomes 500.
        return new Point(location.X, location.Y + spaceLeft);
    }

    public virtual void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        // Location is set before the visibility check so the node's areas stay current even when
        // it is not drawn.
        Location = location;

        if (Visibility != Visibility.Visible)
        {
            return;
        }
        // A background quad is drawn only when there is a style or a border.
        if (Style != null || Border.Width != 0)
        {
            var backgroundColor = Style?.BackgroundColor ?? default;
            engine.RenderQuad(BorderArea, zIndex + ZIndex, backgroundColor, Border.GetColor(IsHovering), -Border.Width, 0, false);
        }
    }

    public virtual void Calculate(DisplayEngine engine)
    {
        // Measurements are resolved against the engine before CalculateSize reads their values.
        // Children are measured here so subclasses can read their TotalSize once base returns.
        Margin.Calculate(engine);
        Padding.Calculate(engine);
        MinWidth?.Calculate(engine);
        MinHeight?.Calculate(engine);

        ImpactingChildren.ToList().ForEach(c => c.Calculate(engine));
    }

    /// <summary>
    /// width and height are the content size the children need, raised to MinWidth/MinHeight. With
    /// MinWidth 50, width 30 and no margin, border or padding, the content is 50 wide and
    /// mAvailableGrowWidth is 20.
    /// </summary>
    protected void CalculateSize(int width, int height)
    {
        var contentWidth = Math.Max(width, MinWidth?.Value ?? 0);
        var contentHeight = Math.Max(height, MinHeight?.Value ?? 0);

        var totalWidth = Margin.Left + Border.Width + Padding.Left + contentWidth + Padding.Right + Border.Width + Margin.Right;
        var totalHeight = Margin.Top + Border.Width + Padding.Top + contentHeight + Padding.Bottom + Border.Width + Margin.Bottom;

        TotalSize = new Size(totalWidth, totalHeight);

        mAvailableGrowWidth = MinWidth?.Value is { } acceptableWidth && width < acceptableWidth ? acceptableWidth - width : 0;
        mAvailableGrowHeight = MinHeight?.Value is { } acceptableHeight && height < acceptableHeight ? acceptableHeight - height : 0;
    }

    public virtual void CalculateGrowth(int availableWidth, int availableHeight)
    {
        mAvailableGrowWidth += availableWidth;
        mAvailableGrowHeight += availableHeight;

        // TotalSize grows by exactly the amount the parent grants. Only the accumulated pool is
        // split among the children.
        TotalSize = new Size(TotalSize.Width + availableWidth, TotalSize.Height + availableHeight);

        var totalWidthPoints = ImpactingChildren.Sum(c => c.WidthGrow);
        var totalHeightPoints = ImpactingChildren.Sum(c => c.HeightGrow);

        var widthPerPoint = 0;
        var heightPerPoint = 0;

        if (totalWidthPoints > 0)
        {
            widthPerPoint = mAvailableGrowWidth / totalWidthPoints;
        }

        if (totalHeightPoints > 0)
        {
            heightPerPoint = mAvailableGrowHeight / totalHeightPoints;
        }

        // The base version splits both axes by points among all impacting children, absolute ones
        // included. 25 spare pixels over 2 points give 12 each, and 1 pixel is lost.
        ImpactingChildren.ToList().ForEach(c => c.CalculateGrowth(widthPerPoint * c.WidthGrow, heightPerPoint * c.HeightGrow));
    }

    public virtual bool HandleMouseMove(CRCMouseEventArgs e, PickPrecedenceManager.PickPrecedence precedence)
    {
        if (Visibility != Visibility.Visible)
        {
            IsHovering = false;
            return false;
        }
        // While input is being started, hover is cleared and the move is reported as not handled.
        if (precedence == PickPrecedenceManager.PickPrecedence.StartInput)
        {
            // hide highlight when we don't have control, but don't report mouse moves
            IsHovering = false;
            return false;
        }

        // True tells the caller this node is under the cursor.
        if (BorderArea.Contains(e.Location))
        {
            IsHovering = true;
            return true;
        }

        IsHovering = false;
        return false;
    }

    public virtual bool HandleMouseDown(CRCMouseEventArgs e)
    {
        if (Visibility != Visibility.Visible)
        {
            return false;
        }

        if (PickAction == null)
        {
            return false;
        }

        if (!BorderArea.Contains(e.Location))
        {
            return false;
        }

        // The action is told whether the middle button was pressed. Returning true marks the click
        // as handled.
        PickAction(e.Button == Avalonia.Input.MouseButton.Middle);

        return true;
    }
}

/// <summary>
/// A point and the screen corner it is measured from.
/// </summary>
public record AnchoredLocation(Point Location, Anchor Anchor);

/// <summary>
/// Adds which corner of the node is placed on that point.
/// </summary>
public record DrawAnchoredLocation(AnchoredLocation Location, Anchor DrawAnchor);
