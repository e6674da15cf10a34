/*
 * Holds at most one IOKit power assertion at a time, tracked by two static fields.
 * PreventSystemSleep builds CFStrings with WindowExtensions, creates the assertion, releases the
 * strings, and sets the flag on success. AllowSystemSleep releases the assertion. A repeated
 * prevent call while an assertion is held returns true without creating another, and its reason is
 * ignored.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace Quamerio.Nas.Crc.Utils;

public static class MacSleep {
    public const string kIOPMAssertionTypeNoDisplaySleep = "NoDisplaySleepAssertion"; // Prevent display sleep
    public const string kIOPMAssertionTypeNoIdleSleep = "NoIdleSleepAssertion"; // Prevent full system sleep
    public const uint kIOPMAssertionLevelOn = 255; // 0xFF makes the assertion active

    /// <summary>
    /// Meaningful only while isSleepPrevented is true.
    /// </summary>
    private static uint assertionID;
    private static bool isSleepPrevented;

    [DllImport("/System/Library/Frameworks/IOKit.framework/Versions/A/IOKit", EntryPoint = "IOPMAssertionCreateWithName")]
    private static extern uint IOPMAssertionCreateWithName(IntPtr assertionType, uint assertionLevel, IntPtr reasonForActivity, out uint assertionID);

    [DllImport("/System/Library/Frameworks/IOKit.framework/Versions/A/IOKit", EntryPoint = "IOPMAssertionRelease")]
    private static extern uint IOPMAssertionRelease(uint assertionID);

    /// <summary>Prevents the system and display from going to sleep</summary>
    public static bool PreventSystemSleep(string reason) {
        if (isSleepPrevented) return true;

        var reasonLocal = WindowExtensions.CreateCFString(reason);
        // The display-sleep assertion type is the one used here.
        var assertionTypeLocal = WindowExtensions.CreateCFString(kIOPMAssertionTypeNoDisplaySleep);

        // Create the power assertion
        var result = IOPMAssertionCreateWithName(assertionTypeLocal, kIOPMAssertionLevelOn, reasonLocal, out assertionID);
        // CreateCFString returns owned references, so both strings are released once the call has
        // returned, whatever the result.
        WindowExtensions.CFRelease(reasonLocal);
        WindowExtensions.CFRelease(assertionTypeLocal);

        // Zero is the IOKit success code. Any other value leaves the flag false, so a later call
        // tries again.
        if (result == 0) {
            isSleepPrevented = true;
            Console.WriteLine("Sleep prevented: " + reason);
            return true;
        }

        Console.WriteLine($"Failed to prevent sleep, error code: {result}");
        return false;
    }

    /// <summary>Allows the system to go to sleep again</summary>
    public static void AllowSystemSleep() {
        if (!isSleepPrevented) return;

        var result = IOPMAssertionRelease(assertionID);
        // On failure the flag stays set, so the next call retries the release with the same ID.
        if (result == 0) {
            isSleepPrevented = false;
            Console.WriteLine("System sleep allowed again.");
        }
        else {
            Console.WriteLine($"Failed to allow sleep, error code: {result}");
        }
    }
}
