/*
 * Converts Avalonia pointer events into System.Drawing integer points and a single MouseButton,
 * and wraps them as snapshots taken relative to a root visual. The Update methods turn a location
 * into screen coordinates and store it in GCursor.PvtPosition. That way GCursor.Position and
 * CheckClip track the pointer without warping it.
 */
using Avalonia.Input;
using Avalonia.Markup.Xaml.Converters;
using Point = Avalonia.Point;
using Avalonia;

namespace Quamerio.Nas.Crc.Utils;

public class CRCMouseEventArgs {
    public CRCMouseEventArgs(PointerEventArgs args, Visual root) {
        KeyModifiers = args.KeyModifiers;
        // Location and Button are captured once, at construction, relative to root.
        Location = args.Location(root);
        Button = args.Button(root);
    }

    public KeyModifiers KeyModifiers { get; }
    public System.Drawing.Point Location { get; }
    public MouseButton Button { get; }

    /// <summary>
    /// Location is relative to the root given at construction but is converted to the screen
    /// through vis, so vis must be that same visual for the screen point to be right.
    /// </summary>
    public void Update(Visual vis) {
        var loc = new Point(Location.X, Location.Y);
        var loc2 = vis.PointToScreen(loc);
        Ui.GCursor.PvtPosition = new System.Drawing.Point(loc2.X, loc2.Y);
    }
}

public class CRCMouseWheelEventArgs {
    public CRCMouseWheelEventArgs(PointerWheelEventArgs args, Visual root) {
        Location = args.Location(root);
        KeyModifiers = args.KeyModifiers;
        Button = args.Button(root);
        Delta = args.Delta;
    }

    public System.Drawing.Point Location { get; }
    public KeyModifiers KeyModifiers { get; }
    public MouseButton Button { get; }
    public Vector Delta { get; }
}

public static class PointerEventArgsExtension {
    /// <summary>
    /// Returns the same truncated integer position as Location, converted back to an Avalonia
    /// Point.
    /// </summary>
    public static Point LocationA(this PointerEventArgs args, Visual vis = null) {
        var loc = args.Location(vis);
        return new Point(loc.X, loc.Y);
    }

    public static void Update(this PointerEventArgs e, Visual vis) {
        var loc = new Point(e.Location().X, e.Location().Y);
        var loc2 = vis.PointToScreen(loc);
        Ui.GCursor.PvtPosition = new System.Drawing.Point(loc2.X, loc2.Y);
    }

    /// <summary>
    /// The int casts truncate toward zero, so a position of 12.7 becomes 12.
    /// </summary>
    public static System.Drawing.Point Location(this PointerEventArgs args, Visual vis = null) {
        return new System.Drawing.Point {
            X = (int)args.GetCurrentPoint(vis).Position.X,
            Y = (int)args.GetCurrentPoint(vis).Position.Y
        };
    }

    /// <summary>
    /// Prefers the button whose press or release caused this event. Otherwise, as during a move, it
    /// reports the first held button in the order Left, Right, Middle, or None if no button is
    /// held.
    /// </summary>
    public static MouseButton Button(this PointerEventArgs args, Visual vis = null) {
        var props = args.GetCurrentPoint(vis).Properties;
        return props.PointerUpdateKind switch {
            PointerUpdateKind.LeftButtonPressed or PointerUpdateKind.LeftButtonReleased => MouseButton.Left,
            PointerUpdateKind.RightButtonPressed or PointerUpdateKind.RightButtonReleased => MouseButton.Right,
            PointerUpdateKind.MiddleButtonPressed or PointerUpdateKind.MiddleButtonReleased => MouseButton.Middle,
            _ => props.IsLeftButtonPressed ? MouseButton.Left :
                props.IsRightButtonPressed ? MouseButton.Right :
                props.IsMiddleButtonPressed ? MouseButton.Middle :
                MouseButton.None
        };
    }
}
