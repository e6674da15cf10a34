using System.Drawing;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// A view placed by anchored location; after each render it re-anchors itself to the nearest screen
/// edges.
/// </summary>
public abstract class LocatedViewBase : ViewBase
{
    protected readonly List<DrawAnchoredLocation> mLocationOptions;
    protected Node mRoot;
    protected Rectangle mViewBoundingBox;

    protected LocatedViewBase(EramDisplayContext displayContext, IStyleManager styleManager, Node rootNode)
        : base(displayContext, styleManager)
    {
        mRoot = rootNode;
        mLocationOptions = [];
    }

    protected abstract DisplayPrecedenceManager.DisplayPrecedence DisplayPrecedence { get; }

    /// <summary>
    /// Represents whether the view is visible.
    /// If true, the secondary view MUST have a non-null location.
    /// </summary>
    protected virtual bool IsVisible { get; set; }

    protected virtual AnchoredLocation? Location { get; set; }

    public override void Render()
    {
        // if we don't have any location options, use the single location option
        if (mLocationOptions.Count == 0)
        {
            // Location must be non-null here when no options were supplied, which matches the rule
            // that a visible view has a location.
            mLocationOptions.Add(new(Location, Location.Anchor));
        }

        // render the root node with the location options
        mRoot.Render(Engine, DisplayPrecedence.GetZIndex(DisplaySettings), mLocationOptions);

        // update bounding box
        mViewBoundingBox = new(mRoot.Location, mRoot.TotalSize);

        // restrict the topleft point to the engine, set the location, and clear the location options
        SetLocation(mRoot.Location);
        // Options only apply to one render; later renders fall back to the stored Location.
        mLocationOptions.Clear();
    }

    /// <summary>
    /// Sets the location from the given top left point, anchored to the nearest horizontal and vertical edges of the display.
    /// </summary>
    /// <param name="topLeftLocation">The location to set the location to, representing the top left point.</param>
    protected void SetLocation(Point topLeftLocation)
    {
        // get the distances to the edges of the screen
        var topOffset = topLeftLocation.Y;
        // Offsets are the gaps from each screen edge to the view. On a height of 800, a view at y
        // 100 that is 200 tall has a bottom offset of 500.
        var bottomOffset = Engine.Size.Height - topLeftLocation.Y - mViewBoundingBox.Size.Height;
        var leftOffset = topLeftLocation.X;
        var rightOffset = Engine.Size.Width - topLeftLocation.X - mViewBoundingBox.Size.Width;

        // if it's the same size, the set directly
        if (mViewBoundingBox.Size.Height >= Engine.Size.Height)
        {
            // A view at least as tall as the display pins to the top with zero offset.
            SetLocation(leftOffset, rightOffset, 0, true);
            return;
        }

        // basic idea here is to allow the list to grow taller in the direction towards the farthest edge of the screen

        // anchor to the bottom if the distance to the bottom is less than the distance to the top
        if (bottomOffset < topOffset)
        {
            SetLocation(leftOffset, rightOffset, bottomOffset, false);
        }
        else
        {
            // otherwise, anchor to the top
            SetLocation(leftOffset, rightOffset, topOffset, true);
        }
    }

    /// <summary>
    /// Chooses the horizontal anchor the same way: the nearer edge, or the left edge at zero when
    /// the view is at least as wide as the display.
    /// </summary>
    private void SetLocation(int leftOffset, int rightOffset, int yOffset, bool isTopOffset)
    {
        // if the width is the same, set the location directly
        if (mViewBoundingBox.Size.Width >= Engine.Size.Width)
        {
            Location = new AnchoredLocation(new(0, yOffset), isTopOffset ? Anchor.TopLeft : Anchor.BottomLeft);
            return;
        }

        // set the location to the top right if the distance to the right edge is less than the distance to the left edge
        if (rightOffset < leftOffset)
        {
            Location = new AnchoredLocation(new(rightOffset, yOffset), isTopOffset ? Anchor.TopRight : Anchor.BottomRight);
        }
        else
        {
            Location = new AnchoredLocation(new(leftOffset, yOffset), isTopOffset ? Anchor.TopLeft : Anchor.BottomLeft);
        }
    }

    /// <summary>
    /// Offers two placements: first to the right of the rectangle, then to its left with a
    /// top-right anchor, so the view can sit on either side.
    /// </summary>
    protected void GetStandardLocationOptions(Rectangle rectangle)
    {
        mLocationOptions.Clear();

        var topRightLocation = new Point(rectangle.Right, rectangle.Top);
        var topLeftLocation = rectangle.Location;
        mLocationOptions.Add(new(new(topRightLocation, Anchor.TopLeft), Anchor.TopLeft));
        mLocationOptions.Add(new(new(topLeftLocation, Anchor.TopLeft), Anchor.TopRight));
    }
}
