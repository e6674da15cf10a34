/*
 * macOS interop helpers. They build CFStrings from .NET strings, turn selector names into
 * Objective-C selectors, and send messages to a window's NSWindow to set its level or bring it to
 * the front. Each selector lookup creates a temporary CFString and releases it. The window methods
 * are valid only on macOS.
 */
using System.Runtime.InteropServices;
using System.Text;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Platform;

namespace Quamerio.Nas.Crc.Utils;

public static class WindowExtensions {
    private const string FoundationFramework = "/System/Library/Frameworks/Foundation.framework/Foundation";
    private const string AppKitFramework = "/System/Library/Frameworks/AppKit.framework/AppKit";

    /// <summary>
    /// Values passed to setLevel: through SetWindowLevel.
    /// </summary>
    public const int NSFloatingWindowLevel = 3; // Always on top, above normal windows
    public const int NSMainMenuWindowLevel = 24; // UI Elements

    public enum CFStringEncoding : uint {
        UTF16 = 0x100,
        UTF16BE = 0x10000100,
        UTF16LE = 0x14000100,
        ASCII = 0x600
    }

    [DllImport(FoundationFramework)]
    public static extern void CFRetain(IntPtr handle);

    [DllImport(FoundationFramework)]
    public static extern void CFRelease(IntPtr handle);

    // Define the method to create CFString from C# string
    [DllImport(FoundationFramework)]
    public static extern IntPtr CFStringCreateWithBytes(IntPtr allocator, IntPtr buffer, long bufferLength, CFStringEncoding encoding, [MarshalAs(UnmanagedType.I1)] bool isExternalRepresentation);

    [DllImport(AppKitFramework)]
    public static extern IntPtr NSSelectorFromString(IntPtr cfstr);

    /// <summary>
    /// Bound with one fixed signature, a single nint argument and no return value, which serves
    /// both setLevel: and orderFront:.
    /// </summary>
    [DllImport(FoundationFramework, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_retVoid_IntPtr(IntPtr target, IntPtr selector, nint param1);

    /// <summary>
    /// Follows the Core Foundation create rule: the caller owns the result and must call CFRelease,
    /// as GetSelector and MacSleep do. The length passed is in bytes, so "ab" passes 4. The array
    /// stays pinned only for the duration of the call.
    /// </summary>
    public static unsafe IntPtr CreateCFString(string aString) {
        var utf16Bytes = Encoding.Unicode.GetBytes(aString);
        fixed (byte* p = utf16Bytes) {
            return CFStringCreateWithBytes(IntPtr.Zero, (IntPtr)p, utf16Bytes.Length, CFStringEncoding.UTF16, false);
        }
    }

    public static IntPtr GetSelector(string name) {
        var cfstr = CreateCFString(name);
        var sel = NSSelectorFromString(cfstr);
        CFRelease(cfstr);
        return sel;
    }

    public static void SetWindowLevel(Window mWindow, int level) {
        // Requires a created window on macOS, whose platform handle exposes NSWindow. On other
        // platforms the cast fails.
        var handle = ((IMacOSTopLevelPlatformHandle)TopLevel.GetTopLevel(mWindow)!.TryGetPlatformHandle())!.NSWindow;
        var selectorPtr = GetSelector("setLevel:");
        objc_msgSend_retVoid_IntPtr(handle, selectorPtr, level);
    }

    public static void OrderFront(Window mWindow) {
        var handle = ((IMacOSTopLevelPlatformHandle)TopLevel.GetTopLevel(mWindow)!.TryGetPlatformHandle())!.NSWindow;
        var selectorPtr = GetSelector("orderFront:");
        // The single argument is the sender, and 0 passes nil.
        objc_msgSend_retVoid_IntPtr(handle, selectorPtr, 0);
    }
}
