/*
 * Receives key reports from custom VCS keyboards through a callback registered with PttManager and
 * republishes them on the EventBus as STARS, ERAM or KSD press and release events. Nothing arrives
 * until Initialize installs the callback. For each device, a key code of 0 reported as pressed is
 * a presence signal: it sets that keyboard's flag instead of producing an event. STARS codes are
 * translated through a static table filled in the static constructor, while ERAM and KSD codes are
 * cast straight to their enums.
 */
using System;
using System.Collections.Generic;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc.Ui.Hardware;

public class VcsKeyboardReader : IVcsKeyboardReader, IDisposable
{
    private const int VENDOR_ID = 28533;
    private const int PRODUCT_ID = 32906;

    /// <summary>
    /// Each flag starts false and becomes true once the matching keyboard reports code 0 as
    /// pressed. Nothing in this class sets it back to false.
    /// </summary>
    public bool IsStarsKeyboardPresent => mStarsKeyboardPresent;
    public bool IsEramKeyboardPresent => mEramKeyboardPresent;
    public bool IsKsdKeyboardPresent => mKsdKeyboardPresent;

    private bool mIsDisposed;

    private bool mStarsKeyboardPresent;
    private bool mEramKeyboardPresent;
    private bool mKsdKeyboardPresent;

    /// <summary>
    /// Holds the delegate passed to PttManager.setKeyboardCallback, so a reference to it lives as
    /// long as this reader. The null-forgiving default means it is unset until Initialize runs.
    /// </summary>
    private PttManager.KeyboardCallback mKeyboardCallback = null!;

    /// <summary>
    /// Fills the STARS table with one entry for each code from 0x01 through 0x54. Dictionary.Add
    /// throws on a repeated key, so a duplicated code would make type initialization fail and leave
    /// the class unusable. Codes outside this range, including 0, have no entry.
    /// </summary>
    static VcsKeyboardReader()
    {
        sUsageToSpecialKeyMap.Add(0x01, StarsSpecialKey.Beaconator);
        sUsageToSpecialKeyMap.Add(0x02, StarsSpecialKey.Cntr);
        sUsageToSpecialKeyMap.Add(0x03, StarsSpecialKey.Maps);
        sUsageToSpecialKeyMap.Add(0x04, StarsSpecialKey.Wx);
        sUsageToSpecialKeyMap.Add(0x05, StarsSpecialKey.Core);
        sUsageToSpecialKeyMap.Add(0x06, StarsSpecialKey.SignOn);
        sUsageToSpecialKeyMap.Add(0x07, StarsSpecialKey.Brite);
        sUsageToSpecialKeyMap.Add(0x08, StarsSpecialKey.Ldr);
        sUsageToSpecialKeyMap.Add(0x09, StarsSpecialKey.CharSize);
        sUsageToSpecialKeyMap.Add(0x0A, StarsSpecialKey.Shift);
        sUsageToSpecialKeyMap.Add(0x0B, StarsSpecialKey.Dcb);
        sUsageToSpecialKeyMap.Add(0x0C, StarsSpecialKey.RngRing);
        sUsageToSpecialKeyMap.Add(0x0D, StarsSpecialKey.Range);
        sUsageToSpecialKeyMap.Add(0x0E, StarsSpecialKey.GreenBlank1);
        sUsageToSpecialKeyMap.Add(0x0F, StarsSpecialKey.PrefSet);
        sUsageToSpecialKeyMap.Add(0x10, StarsSpecialKey.WhiteBlank1);
        sUsageToSpecialKeyMap.Add(0x11, StarsSpecialKey.GreenBlank2);
        sUsageToSpecialKeyMap.Add(0x12, StarsSpecialKey.GreenBlank3);
        sUsageToSpecialKeyMap.Add(0x13, StarsSpecialKey.Site);
        sUsageToSpecialKeyMap.Add(0x14, StarsSpecialKey.Mode);
        // Codes mapped to NoOp still have an entry, so pressing one publishes
        // StarsHardwareKeyPressed(NoOp) instead of being dropped like an unmapped code.
        sUsageToSpecialKeyMap.Add(0x15, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x16, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x17, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x18, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x19, StarsSpecialKey.InitCntl);
        sUsageToSpecialKeyMap.Add(0x1A, StarsSpecialKey.TrkRpos);
        sUsageToSpecialKeyMap.Add(0x1B, StarsSpecialKey.TrkSusp);
        sUsageToSpecialKeyMap.Add(0x1C, StarsSpecialKey.TermCntl);
        sUsageToSpecialKeyMap.Add(0x1D, StarsSpecialKey.HndOff);
        sUsageToSpecialKeyMap.Add(0x1E, StarsSpecialKey.FltData);
        sUsageToSpecialKeyMap.Add(0x1F, StarsSpecialKey.MultiFunc);
        sUsageToSpecialKeyMap.Add(0x20, StarsSpecialKey.F8);
        sUsageToSpecialKeyMap.Add(0x21, StarsSpecialKey.Delta);
        sUsageToSpecialKeyMap.Add(0x22, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x23, StarsSpecialKey.F9);
        sUsageToSpecialKeyMap.Add(0x24, StarsSpecialKey.F10);
        sUsageToSpecialKeyMap.Add(0x25, StarsSpecialKey.Ca);
        sUsageToSpecialKeyMap.Add(0x26, StarsSpecialKey.F12);
        sUsageToSpecialKeyMap.Add(0x27, StarsSpecialKey.F13);
        sUsageToSpecialKeyMap.Add(0x28, StarsSpecialKey.F14);
        sUsageToSpecialKeyMap.Add(0x29, StarsSpecialKey.TgtGen);
        sUsageToSpecialKeyMap.Add(0x2A, StarsSpecialKey.F16);
        sUsageToSpecialKeyMap.Add(0x2B, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x2C, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x2D, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x2E, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x2F, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x30, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x31, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x32, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x33, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x34, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x35, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x36, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x37, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x38, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x39, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3A, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3B, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3C, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3D, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3E, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x3F, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x40, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x41, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x42, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x43, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x44, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x45, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x46, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x47, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x48, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x49, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4A, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4B, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4C, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4D, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4E, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x4F, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x50, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x51, StarsSpecialKey.Min);
        sUsageToSpecialKeyMap.Add(0x52, StarsSpecialKey.WhiteBlank2);
        sUsageToSpecialKeyMap.Add(0x53, StarsSpecialKey.NoOp);
        sUsageToSpecialKeyMap.Add(0x54, StarsSpecialKey.WhiteBlank3);
    }

    /// <summary>
    /// Static field initializers run before the static constructor body, so the dictionary already
    /// exists when the Add calls above execute.
    /// </summary>
    private static readonly Dictionary<uint, StarsSpecialKey> sUsageToSpecialKeyMap = new();

    /// <summary>
    /// Builds the callback and registers it. Calling this again replaces the stored delegate and
    /// registers the new one.
    /// </summary>
    public void Initialize()
    {
        mKeyboardCallback = (device, key, pressed) =>
        {
            // The raw device value is cast to CustomVCSDevice, and a value that matches none of
            // the three cases is ignored.
            switch ((CustomVCSDevice)device)
            {
                case CustomVCSDevice.CUSTOM_VCS_DEVICE_STARS:
                    // Code 0 pressed only marks the keyboard present, and the break skips the
                    // table lookup. Code 0 released reaches the lookup, finds no entry and
                    // publishes nothing.
                    if (key == 0 && pressed)
                    {
                        mStarsKeyboardPresent = true;
                        break;
                    }

                    // Codes with no entry, for example 0x60, are dropped silently. Mapped codes
                    // publish a press or release event carrying the same key value.
                    if (sUsageToSpecialKeyMap.TryGetValue(key, out var starsSpecialKey))
                    {
                        if (pressed)
                        {
                            EventBus.Publish(this, new StarsHardwareKeyPressed(starsSpecialKey));
                        }
                        else
                        {
                            EventBus.Publish(this, new StarsHardwareKeyReleased(starsSpecialKey));
                        }
                    }
                    break;
                case CustomVCSDevice.CUSTOM_VCS_DEVICE_ERAM:
                    // ERAM codes use no table: code 5 pressed publishes
                    // EramHardwareKeyPressed((EramSpecialKey)5), with no offset and no
                    // Enum.IsDefined check. Code 0 released falls to the last branch and publishes
                    // a release carrying (EramSpecialKey)0.
                    if (key == 0 && pressed)
                    {
                        mEramKeyboardPresent = true;
                    }
                    else if (pressed)
                    {
                        EventBus.Publish(this, new EramHardwareKeyPressed((EramSpecialKey)key));
                    }
                    else
                    {
                        EventBus.Publish(this, new EramHardwareKeyReleased((EramSpecialKey)key));
                    }
                    break;
                case CustomVCSDevice.CUSTOM_VCS_DEVICE_KSD:
                    // Handled like ERAM but cast to KsdSpecialKey. Code 0 pressed sets presence,
                    // and every other press or release, including code 0 released, is published
                    // unchanged.
                    if (key == 0 && pressed)
                    {
                        mKsdKeyboardPresent = true;
                    }
                    else if (pressed)
                    {
                        EventBus.Publish(this, new KsdHardwareKeyPressed((KsdSpecialKey)key));
                    }
                    else
                    {
                        EventBus.Publish(this, new KsdHardwareKeyReleased((KsdSpecialKey)key));
                    }
                    break;
            }
        };

        // The callback only starts firing after this registration, so the presence flags stay
        // false until Initialize has run.
        PttManager.setKeyboardCallback(mKeyboardCallback);
    }

    /// <summary>
    /// Only sets mIsDisposed. Any later call returns at the guard.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        mIsDisposed = true;
    }

    /// <summary>
    /// Runs the shared dispose logic with disposing true, then tells the GC that the finalizer need
    /// not be called.
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
