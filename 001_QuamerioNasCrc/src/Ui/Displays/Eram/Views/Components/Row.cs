/*
 * Lines up the relative children left to right with Gap pixels between them, and places each
 * absolute child on its own inside the content area. Calculate takes the width as the sum of the
 * child widths plus gaps, cached in mChildrenWidth, and the height as the tallest child.
 * CalculateGrowth shares spare width by WidthGrow points, stretches children that grow in height,
 * and refreshes the cache. InternalRender uses the cached width for horizontal alignment, so both
 * passes must run before it.
 */
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class Row : Node
{
    /// <summary>
    /// Total width of the relative children plus gaps, read by InternalRender for alignment.
    /// </summary>
    private int mChildrenWidth;

    public Row()
    {
        // A row takes one width point by default in its parent's split.
        WidthGrow = 1;
    }

    public int Gap { get; set; }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        base.InternalRender(location, engine, zIndex);

        var col = ContentArea.Left;

        switch (HorizontalAlignment)
        {
            case HorizontalAlignment.Center:
                // With a content width of 200 and children totalling 150, Center starts at left +
                // 25.
                col += (ContentArea.Width - mChildrenWidth) / 2;
                break;
            case HorizontalAlignment.Right:
                // The last child ends on the content right edge. If the children are wider than
                // the content, the row starts left of the content.
                col = ContentArea.Right - mChildrenWidth;
                break;
            default:
                break;
        }

        foreach (var child in ImpactingRelativeChildren)
        {
            // Each child is aligned vertically on its own within the content height.
            var row = VerticalAlignment switch
            {
                VerticalAlignment.Center => ContentArea.Top + (ContentArea.Height - child.TotalSize.Height) / 2,
                VerticalAlignment.Bottom => ContentArea.Bottom - child.TotalSize.Height,
                _ => ContentArea.Top,
            };

            child.InternalRender(new Point(col, row), engine, zIndex);

            // Each step advances by the child's full total width, margins included, plus Gap.
            col += child.TotalSize.Width + Gap;
        }

        // Absolute children ignore the row order and Gap. They align against the whole content
        // area and are drawn after the relative children.
        foreach (var child in ImpactingAbsoluteChildren)
        {
            var col2 = child.AbsoluteHorizontalAlignment switch
            {
                HorizontalAlignment.Center => ContentArea.Left + (ContentArea.Width - child.TotalSize.Width) / 2,
                HorizontalAlignment.Right => ContentArea.Right - child.TotalSize.Width,
                _ => ContentArea.Left,
            };
            var row = child.AbsoluteVerticalAlignment switch
            {
                VerticalAlignment.Center => ContentArea.Top + (ContentArea.Height - child.TotalSize.Height) / 2,
                VerticalAlignment.Bottom => ContentArea.Bottom - child.TotalSize.Height,
                _ => ContentArea.Top,
            };

            child.InternalRender(new Point(col2, row), engine, zIndex);
        }
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);

        mChildrenWidth = ImpactingRelativeChildren.Sum(c => c.TotalSize.Width);
        // Gaps fall only between children, so three children with Gap 5 add 10.
        mChildrenWidth += (ImpactingRelativeChildren.Count() - 1) * Gap;

        var height = 0;
        // Guards Max, which throws on an empty sequence. With no relative children the height
        // stays 0.
        if (ImpactingRelativeChildren.Any())
        {
            height = ImpactingRelativeChildren.Max(c => c.TotalSize.Height);
        }

        CalculateSize(mChildrenWidth, height);
    }

    public override void CalculateGrowth(int availableWidth, int availableHeight)
    {
        mAvailableGrowWidth += availableWidth;
        // The parent's share joins any MinWidth shortfall left by CalculateSize.
        mAvailableGrowHeight += availableHeight;

        TotalSize = new Size(TotalSize.Width + availableWidth, TotalSize.Height + availableHeight);

        var totalWidthPoints = ImpactingRelativeChildren.Sum(c => c.WidthGrow);
        var widthPerPoint = 0;

        if (totalWidthPoints > 0)
        {
            // 31 spare pixels over 3 points give 10 per point, and 1 pixel goes unused.
            widthPerPoint = mAvailableGrowWidth / totalWidthPoints;
        }

        foreach (var child in ImpactingRelativeChildren)
        {
            var width = widthPerPoint * child.WidthGrow;
            var height = 0;

            if (child.HeightGrow > 0)
            {
                // A height-growing child is stretched to the full grown content height whatever
                // its HeightGrow value.
                height = ContentArea.Height - child.TotalSize.Height;
            }

            child.CalculateGrowth(width, height);
        }

        // The children's widths changed during growth, so the cache is refreshed before rendering.
        mChildrenWidth = ImpactingRelativeChildren.Sum(c => c.TotalSize.Width);
        mChildrenWidth += (ImpactingRelativeChildren.Count() - 1) * Gap;

        // Absolute children get no share of the space but still pass their own shortfall down.
        ImpactingAbsoluteChildren.ToList().ForEach(c => c.CalculateGrowth(0, 0));
    }
}
