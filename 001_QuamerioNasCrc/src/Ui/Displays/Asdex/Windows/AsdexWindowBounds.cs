using System.Text.Json.Serialization;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Math = System.Math;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;

/// <summary>
///     Represents an ASDEX window used within a display.
/// </summary>
public class AsdexWindowBounds
{
    [JsonInclude] public RelativeLocation Location { get; private set; }

    /// <summary>
    ///     The size of the window.
    /// </summary>
    public Size Size { get; set; }

    /// <summary>
    ///     Construct a new <see cref="AsdexWindowBounds" />.
    /// </summary>
    public AsdexWindowBounds()
    {
        // The default has zero size against an empty display until a move, resize or construction
        // replaces it.
        Location = new RelativeLocation(new Point(0, 0), Size.Empty, Size.Empty);
    }

    /// <summary>
    ///     Construct a new <see cref="AsdexWindowBounds" /> copied from existing bounds.
    /// </summary>
    /// <param name="windowBounds">The bounds to copy.</param>
    public AsdexWindowBounds(AsdexWindowBounds windowBounds)
    {
        // RelativeLocation is shared by reference here. That holds up because every change
        // replaces Location and never mutates it.
        Location = windowBounds.Location;
        Size = windowBounds.Size;
    }


    public AsdexWindowBounds(Point topLeft, Point bottomRight, Size displaySize, double scaleFactor)
    {
        Construct(topLeft, bottomRight, displaySize, scaleFactor);
    }

    /// <summary>
    ///     Gets the bounds of the window on a display.
    /// </summary>
    /// <param name="displaySize">The size of the display.</param>
    /// <param name="scaleFactor">The scale factor.</param>
    public Rectangle GetDisplayBounds(Size displaySize, double scaleFactor)
    {
        // Stored values are unscaled, so the display is first brought into unscaled units, the
        // location is resolved there, and only the result is scaled back. For example, a 2000x1000
        // display at scale 2.0 is treated as 1000x500.
        var scaledDisplaySize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        var location = Location.GetLocation(scaledDisplaySize);
        // Each multiply truncates to int, so at fractional scale factors the returned rectangle
        // can be a pixel short of the exact scaled value.
        location = new Point((int)(location.X * scaleFactor), (int)(location.Y * scaleFactor));
        var size = new Size((int)(Size.Width * scaleFactor), (int)(Size.Height * scaleFactor));
        return new Rectangle(location, size);
    }

    /// <summary>
    ///     Gets the true value bounds of the window on a display.
    /// </summary>
    /// <param name="displaySize">The size of the display.</param>
    /// <param name="scaleFactor">The scale factor.</param>
    public Rectangle GetBounds(Size displaySize, double scaleFactor)
    {
        // Returns the unscaled rectangle: the location is resolved against the unscaled display,
        // and the stored size is used as is.
        var scaledDisplaySize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        return new Rectangle(Location.GetLocation(scaledDisplaySize), Size);
    }

    /// <summary>
    ///     Moves the window on a display.
    /// </summary>
    /// <param name="location">The new location.</param>
    /// <param name="displaySize">The size of the display.</param>
    /// <param name="scaleFactor">The scale factor.</param>
    public void Move(Point location, Size displaySize, double scaleFactor)
    {
        // The incoming point is in scaled pixels. It is unscaled so that it uses the same units as
        // the stored size and the unscaled display.
        location = new Point((int)(location.X / scaleFactor), (int)(location.Y / scaleFactor));
        var scaledDisplaySize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        // The current size is passed in so the new relative location takes the window's extent
        // into account. The size itself is not changed by a move.
        Location = new RelativeLocation(location, Size, scaledDisplaySize);
    }

    /// <summary>
    ///     Resizes the window on a display
    /// </summary>
    /// <param name="location">The new point of action. (e.g. top left, bottom right, center)</param>
    /// <param name="resizeOperation">The method of resizing</param>
    /// <param name="displaySize">The size of the display</param>
    /// <param name="scaleFactor">The scale factor</param>
    public void Resize(Point location, ResizeOperation resizeOperation, Size displaySize, double scaleFactor)
    {
        // The edges that are not being dragged are taken from the current on-screen bounds, which
        // are in scaled pixels like the incoming point. Construct unscales both corners together.
        var bounds = GetDisplayBounds(displaySize, scaleFactor);
        // A value not listed below leaves the bounds unchanged.
        switch (resizeOperation)
        {
            case ResizeOperation.TopLeft:
                Construct(location, new Point(bounds.Right, bounds.Bottom), displaySize, scaleFactor);
                break;
            case ResizeOperation.Top:
                Construct(new Point(bounds.Left, location.Y), new Point(bounds.Right, bounds.Bottom), displaySize, scaleFactor);
                break;
            case ResizeOperation.TopRight:
                Construct(new Point(bounds.Left, location.Y), new Point(location.X, bounds.Bottom), displaySize, scaleFactor);
                break;
            case ResizeOperation.Right:
                Construct(bounds.Location, new Point(location.X, bounds.Bottom), displaySize, scaleFactor);
                break;
            case ResizeOperation.BottomRight:
                Construct(bounds.Location, location, displaySize, scaleFactor);
                break;
            case ResizeOperation.Bottom:
                Construct(bounds.Location, new Point(bounds.Right, location.Y), displaySize, scaleFactor);
                break;
            case ResizeOperation.BottomLeft:
                Construct(new Point(location.X, bounds.Top), new Point(bounds.Right, location.Y), displaySize, scaleFactor);
                break;
            case ResizeOperation.Left:
                Construct(new Point(location.X, bounds.Top), new Point(bounds.Right, bounds.Bottom), displaySize, scaleFactor);
                break;
        }
    }

    /// <summary>
    ///     Constructs the window based on two points, display size, and scale factor.
    /// </summary>
    /// <param name="point1">The first point.</param>
    /// <param name="point2">The second point.</param>
    /// <param name="displaySize">The size of the display.</param>
    /// <param name="scaleFactor">The scale factor.</param>
    private void Construct(Point point1, Point point2, Size displaySize, double scaleFactor)
    {
        // unscale the points
        var topLeft = new Point(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));
        // The corners are sorted before unscaling, so dragging an edge past the opposite one flips
        // the window instead of giving a negative size.
        var bottomRight = new Point(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));
        topLeft = new Point((int)(topLeft.X / scaleFactor), (int)(topLeft.Y / scaleFactor));
        bottomRight = new Point((int)(bottomRight.X / scaleFactor), (int)(bottomRight.Y / scaleFactor));
        var scaledDisplaySize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));

        // construct the bounds.
        Size = new Size(Math.Abs(topLeft.X - bottomRight.X), Math.Abs(topLeft.Y - bottomRight.Y));
        // Size must be assigned before this line, because the relative location is built from the
        // new size.
        Location = new RelativeLocation(topLeft, Size, scaledDisplaySize);
    }
}
