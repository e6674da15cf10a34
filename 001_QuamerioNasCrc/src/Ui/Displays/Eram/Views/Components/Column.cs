/*
 * Stacks the relative children top to bottom with Gap pixels between them, and places each
 * absolute child on its own inside the content area. Calculate measures from the bottom up. The
 * width is that of the widest relative child, and the height is the sum of their heights plus the
 * gaps, cached in mChildrenHeight. CalculateGrowth then shares spare height among the children by
 * their HeightGrow points, stretches children that grow in width, and refreshes the cache.
 * InternalRender reads that cached height to align the stack vertically, so both passes must run
 * before it.
 */
using System.Drawing;
using System.Linq;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components.Attributes;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

public class Column : Node
{
    /// <summary>
    /// Total height of the relative children plus the gaps between them. Calculate sets it,
    /// CalculateGrowth updates it, and InternalRender reads it for vertical alignment.
    /// </summary>
    private int mChildrenHeight;

    public Column()
    {
        // A column takes one height point by default when its parent shares out spare height.
        HeightGrow = 1;
    }

    public int Gap { get; set; }

    public override void InternalRender(Point location, DisplayEngine engine, double zIndex)
    {
        if (Visibility != Visibility.Visible)
        {
            return;
        }

        base.InternalRender(location, engine, zIndex);

        // The stack starts at the content top unless aligned otherwise. With Center, a content
        // height of 100 and children totalling 60 give row = top + 20.
        var row = ContentArea.Top;

        switch (VerticalAlignment)
        {
            case VerticalAlignment.Center:
                row += (ContentArea.Height - mChildrenHeight) / 2;
                break;
            case VerticalAlignment.Bottom:
                // The bottom of the stack sits on the content bottom. If the children are taller
                // than the content, the first row starts above the content top.
                row = ContentArea.Bottom - mChildrenHeight;
                break;
            default:
                break;
        }

        foreach (var child in ImpactingRelativeChildren)
        {
            var col = HorizontalAlignment switch
            {
                HorizontalAlignment.Center => ContentArea.Left + (ContentArea.Width - child.TotalSize.Width) / 2,
                HorizontalAlignment.Right => ContentArea.Right - child.TotalSize.Width,
                _ => ContentArea.Left,
            };

            child.InternalRender(new Point(col, row), engine, zIndex);

            // Each step advances by the child's full total size, margins included, plus Gap.
            row += child.TotalSize.Height + Gap;
        }

        // Absolute children ignore the stack and Gap. They align against the whole content area by
        // their own Absolute alignments and are drawn after the relative children.
        foreach (var child in ImpactingAbsoluteChildren)
        {
            var col = child.AbsoluteHorizontalAlignment switch
            {
                HorizontalAlignment.Center => ContentArea.Left + (ContentArea.Width - child.TotalSize.Width) / 2,
                HorizontalAlignment.Right => ContentArea.Right - child.TotalSize.Width,
                _ => ContentArea.Left,
            };
            var rowix = child.AbsoluteVerticalAlignment switch
            {
                VerticalAlignment.Center => ContentArea.Top + (ContentArea.Height - child.TotalSize.Height) / 2,
                VerticalAlignment.Bottom => ContentArea.Bottom - child.TotalSize.Height,
                _ => ContentArea.Top,
            };

            child.InternalRender(new Point(col, rowix), engine, zIndex);
        }
    }

    public override void Calculate(DisplayEngine engine)
    {
        base.Calculate(engine);

        var width = 0;
        // Max throws on an empty sequence, so with no relative children the width stays 0.
        if (ImpactingRelativeChildren.Any())
        {
            width = ImpactingRelativeChildren.Max(c => c.TotalSize.Width);
        }

        mChildrenHeight = ImpactingRelativeChildren.Sum(c => c.TotalSize.Height);
        // Gaps fall only between children, so three children with Gap 4 add 8.
        mChildrenHeight += (ImpactingRelativeChildren.Count() - 1) * Gap;
        // CalculateSize raises these values to MinWidth/MinHeight, adds padding, border and
        // margin, and records any shortfall as grow space.
        CalculateSize(width, mChildrenHeight);
    }

    public override void CalculateGrowth(int availableWidth, int availableHeight)
    {
        // The parent's extra space joins any MinHeight shortfall recorded by CalculateSize, and
        // the children share both.
        mAvailableGrowWidth += availableWidth;
        mAvailableGrowHeight += availableHeight;

        TotalSize = new Size(TotalSize.Width + availableWidth, TotalSize.Height + availableHeight);

        // Only height is shared by points. 30 spare pixels over children with HeightGrow 1 and 2
        // give 10 and 20. Integer division drops the remainder, so 31 also gives 10 per point.
        var totalHeightPoints = ImpactingRelativeChildren.Sum(c => c.HeightGrow);
        var heightPerPoint = 0;
        if (totalHeightPoints > 0)
        {
            heightPerPoint = mAvailableGrowHeight / totalHeightPoints;
        }

        foreach (var child in ImpactingRelativeChildren)
        {
            var width = 0;
            var height = heightPerPoint * child.HeightGrow;

            if (child.WidthGrow > 0)
            {
                // A width-growing child is stretched to the full content width whatever its
                // WidthGrow value. ContentArea here already reflects this column's grown
                // TotalSize.
                width = ContentArea.Width - child.TotalSize.Width;
            }

            child.CalculateGrowth(width, height);
        }

        // The children's heights changed during growth, so the cache is recomputed for alignment
        // at render time.
        mChildrenHeight = ImpactingRelativeChildren.Sum(c => c.TotalSize.Height);
        mChildrenHeight += (ImpactingRelativeChildren.Count() - 1) * Gap;

        // Absolute children get no share of the space but still pass their own shortfall down to
        // their children.
        ImpactingAbsoluteChildren.ToList().ForEach(c => c.CalculateGrowth(0, 0));
    }
}
