/*
 * Stores an inset window's position and size in unscaled units and converts them to and from
 * on-screen pixels for a given display size and scale factor. Incoming points are divided by the
 * scale factor and outgoing results are multiplied by it, with every int cast truncating toward
 * zero. The position is held as a RelativeLocation built from the top-left point, the window size
 * and the unscaled display size, and GetLocation turns it back into a point. Move and Resize
 * assign a new Location rather than changing the existing one, and resizing goes through
 * Construct, which turns two corner points into a top-left and a size.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;

public class SaabSaidWindowBounds
{
    /// <summary>
    /// The private setter with JsonProperty lets Newtonsoft.Json restore the location on
    /// deserialisation. Other code can change it only through Move, Resize or the constructors.
    /// </summary>
    [JsonProperty]
    public RelativeLocation Location { get; private set; }
    public Size Size { get; set; }

    /// <summary>
    /// Starts at the origin with empty sizes; Size keeps its default of 0x0.
    /// </summary>
    public SaabSaidWindowBounds()
    {
        Location = new(new(0, 0), Size.Empty, Size.Empty);
    }

    /// <summary>
    /// Copies both properties. A move or resize can then be tried on the copy, because Move and
    /// Resize assign new values to the copy's properties and leave the source object's properties
    /// as they were.
    /// </summary>
    public SaabSaidWindowBounds(SaabSaidWindowBounds windowBounds)
    {
        Location = windowBounds.Location;
        Size = windowBounds.Size;
    }

    public SaabSaidWindowBounds(Point topLeft, Point bottomRight, Size displaySize, double scaleFactor)
    {
        Construct(topLeft, bottomRight, displaySize, scaleFactor);
    }

    public Rectangle GetDisplayBounds(Size displaySize, double scaleFactor)
    {
        // Example: a 1920x1080 display at scale 1.5 gives an unscaled display of 1280x720. A
        // stored size of 101x60 then becomes 151x90 on screen, since 151.5 truncates to 151.
        Size relativeSize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        Point bounds = Location.GetLocation(relativeSize);
        bounds = new Point((int)(bounds.X * scaleFactor), (int)(bounds.Y * scaleFactor));
        Size size = new Size((int)(Size.Width * scaleFactor), (int)(Size.Height * scaleFactor));

        return new Rectangle(bounds, size);
    }

    public Rectangle GetBounds(Size displaySize, double scaleFactor)
    {
        // Uses the same unscaled display size as GetDisplayBounds, but the rectangle stays in
        // unscaled units and is not multiplied back.
        Size relativeSize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        return new Rectangle(Location.GetLocation(relativeSize), Size);
    }

    public void Move(Point location, Size displaySize, double scaleFactor)
    {
        // The new top-left arrives in screen pixels. The stored Size is kept, so only the position
        // changes.
        location = new Point((int)(location.X / scaleFactor), (int)(location.Y / scaleFactor));
        Size relativeSize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));
        Location = new(location, Size, relativeSize);
    }

    public void Resize(Point location, ResizeOperation resizeOperation, Size displaySize, double scaleFactor)
    {
        // Each case keeps the current screen edges opposite the dragged handle and takes the
        // dragged coordinates from location. A value outside the listed cases changes nothing.
        Rectangle bounds = GetDisplayBounds(displaySize, scaleFactor);

        switch (resizeOperation)
        {
            case ResizeOperation.TopLeft:
                // Dragging past the opposite edge is allowed: Construct orders the coordinates, so
                // the rectangle flips instead of getting a negative size.
                Construct(
                    location,
                    new Point(bounds.Right, bounds.Bottom),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.Top:
                Construct(
                    new Point(bounds.Left, location.Y),
                    new Point(bounds.Right, bounds.Bottom),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.TopRight:
                Construct(
                    new Point(bounds.Left, location.Y),
                    new Point(location.X, bounds.Bottom),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.Right:
                Construct(
                    bounds.Location,
                    new Point(location.X, bounds.Bottom),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.BottomRight:
                Construct(
                    bounds.Location,
                    new Point(location.X, location.Y),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.Bottom:
                Construct(
                    bounds.Location,
                    new Point(bounds.Right, location.Y),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.BottomLeft:
                Construct(
                    new Point(location.X, bounds.Top),
                    new Point(bounds.Right, location.Y),
                    displaySize,
                    scaleFactor
                );

                break;

            case ResizeOperation.Left:
                Construct(
                    new Point(location.X, bounds.Top),
                    new Point(bounds.Right, bounds.Bottom),
                    displaySize,
                    scaleFactor
                );

                break;
        }
    }

    private void Construct(Point point1, Point point2, Size displaySize, double scaleFactor)
    {
        // Example: points (100,50) and (40,200) at scale 2 give corners (40,50) and (100,200).
        // Unscaled, these are (20,25) and (50,100), so Size becomes 30x75.
        Point upperLeft = new Point(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));
        Point lowerRight = new Point(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));

        upperLeft = new Point((int)(upperLeft.X / scaleFactor), (int)(upperLeft.Y / scaleFactor));
        lowerRight = new Point((int)(lowerRight.X / scaleFactor), (int)(lowerRight.Y / scaleFactor));

        Size relativeSize = new Size((int)(displaySize.Width / scaleFactor), (int)(displaySize.Height / scaleFactor));

        // The new size.
        Size = new Size(Math.Abs(upperLeft.X - lowerRight.X), Math.Abs(upperLeft.Y - lowerRight.Y));

        // The location relative to the new display size.
        Location = new(upperLeft, Size, relativeSize);
    }
}
