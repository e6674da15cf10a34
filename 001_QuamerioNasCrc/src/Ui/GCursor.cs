/*
 * Keeps a process-wide cursor position and clip rectangle in static fields, and moves the real
 * pointer through native calls: CoreGraphics on macOS, an X11 display connection on Linux, and
 * nothing on other platforms. Setting Position stores the value and then warps the pointer, while
 * PvtPosition only stores it. CheckClip reads the stored position and, if it lies outside a
 * non-empty Clip, writes a point pulled back inside through Position, which warps the pointer
 * there. Hide and Show act only on macOS.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Quamerio.Nas.Crc.Ui
{
    /// <summary>
    /// Two doubles in declaration order, so the struct can be passed by value to
    /// CGWarpMouseCursorPosition as a CoreGraphics point.
    /// </summary>
    [Serializable]
    public struct CGPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
    
    /// <summary>Utility class for controlling the mouse cursor.</summary>
    /// <remarks>This class is for Mac operating system.</remarks>
    public class GCursor
    {
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
        private static extern int CGWarpMouseCursorPosition(CGPoint loc);
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
        private static extern int CGDisplayHideCursor(int junk);
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
        private static extern int CGDisplayShowCursor(int junk);
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics")]
        private static extern int CGAssociateMouseAndMouseCursorPosition(bool connect);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")]
        private static extern int XWarpPointer(IntPtr display, IntPtr src, IntPtr dest, int srcX, int srcY, uint srcWidth, uint srcHeight, int destX, int destY);
        [DllImport("libX11.so.6")]
        private static extern int XFlush(IntPtr display);

        // On X11 the cursor is warped through a display connection of its own.
        private static readonly Lazy<IntPtr> sX11Display = new(() => XOpenDisplay(IntPtr.Zero));

        /// <summary>
        /// The last value written through Position or PvtPosition. The Position getter returns this
        /// field and does not query where the pointer really is.
        /// </summary>
        private static Point _Position;
        private static Rectangle _Clip;



        /// <summary>
        /// Write-only: it records a position without moving the pointer. The Update methods in
        /// PointerEventArgsExtension use it to keep Position in step with real pointer events.
        /// </summary>
        public static Point PvtPosition
        {
            set => _Position = value;
        }

        /// <summary>
        /// Gets or sets the location of the mouse cursor.
        /// </summary>
        /// <value>The value to set is in global coordinates.</value>
        /// <returns>The current location of the mouse cursor in global coordinates.</returns>
        public static Point Position
        {
            get => _Position;
            set
            {
                _Position = value;

                CGPoint loc = default;
                loc.X = value.X;
                loc.Y = value.Y;

                // A point lying exactly on a clip edge is moved one unit inward. For example, with
                // Clip (10,10,100,50), Right is 110 and Bottom is 60, so (110,10) warps to
                // (109,11). _Position still keeps the value as given.
                if (Clip.Width > 0 && Clip.Height > 0)
                {
                    if (loc.X == Clip.X) loc.X += 1;
                    if (loc.Y == Clip.Y) loc.Y += 1;
                    if (loc.X == Clip.Right) loc.X -= 1;
                    if (loc.Y == Clip.Bottom) loc.Y -= 1;
                }

                if (!OperatingSystem.IsMacOS())
                {
                    // The display opens on the first Linux warp. If XOpenDisplay returns zero,
                    // every warp is skipped.
                    if (OperatingSystem.IsLinux() && sX11Display.Value != IntPtr.Zero)
                    {
                        XWarpPointer(sX11Display.Value, IntPtr.Zero, XDefaultRootWindow(sX11Display.Value), 0, 0, 0, 0, (int)loc.X, (int)loc.Y);
                        XFlush(sX11Display.Value);
                    }

                    return;
                }

                CGWarpMouseCursorPosition(loc);
                // Links physical mouse movement back to the cursor after the warp.
                CGAssociateMouseAndMouseCursorPosition(true);
            }
        }

        /// <summary>Hides the mouse cursor.</summary>
        public static void Hide()
        {
            if (OperatingSystem.IsMacOS()) CGDisplayHideCursor(1);
        }
        /// <summary>Displays the mouse cursor.</summary>
        public static void Show()
        {
            if (OperatingSystem.IsMacOS()) CGDisplayShowCursor(1);
        }

        /// <summary>
        /// Gets or sets a rectangle that constrains the movement of the mouse cursor.
        /// </summary>
        public static Rectangle Clip
        {
            get => _Clip;
            set => _Clip = value;
        }

        /// <summary>
        /// Example with Clip (10,10,100,50) and Position (5,70): x becomes 11 and y becomes
        /// Bottom-2 = 58. Setting Position to (11,58) then warps the pointer. Contains excludes the
        /// Right and Bottom edges, so a point at X=110 keeps x = 110 here, and the Position setter
        /// nudges it to 109. The method returns false on every path.
        /// </summary>
        public static bool CheckClip() {
            if (Clip.Width > 0 && Clip.Height > 0) {
                if (Clip.Contains(Position))
                    return false;

                var x = Position.X;
                var y = Position.Y;

                if (Position.X < Clip.Left) {
                    x = Clip.Left + 1;
                }
                else if (Position.X > Clip.Right) {
                    x = Clip.Right - 2;
                }
                
                if (Position.Y < Clip.Top) {
                    y = Clip.Top + 1;
                }
                else if (Position.Y > Clip.Bottom) {
                    y = Clip.Bottom - 2;
                }
                
                Position = new Point(x, y);
                return false;

            }
            return false;
        }
    }
}
