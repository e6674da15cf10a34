/*
 * Drives Form1 through real key input under Xvfb. Open shows the form and writes its handle into
 * the root window's _NET_ACTIVE_WINDOW property, so SendKeys reaches it. Each test then types a
 * hex string and reads the lb_crc label and the txt_crc box by control name. The tests check that
 * Enter, or the btn_cal button, shows the CRC, and that a second Enter, or button1, resets the
 * label to "0" and empties the box.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace CRC.Tests;

public class Form1Tests
{
    /// <summary>
    /// XA_WINDOW is the predefined X atom for the WINDOW type, so the property value is read as a
    /// window id.
    /// </summary>
    private const int XA_WINDOW = 33;

    [DllImport("libX11.so.6")]
    private static extern IntPtr XOpenDisplay(IntPtr name);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XDefaultRootWindow(IntPtr display);

    [DllImport("libX11.so.6")]
    private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

    [DllImport("libX11.so.6")]
    private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);

    [DllImport("libX11.so.6")]
    private static extern int XCloseDisplay(IntPtr display);

    // Xvfb has no window manager, so the test marks the form active as one would; SendKeys types into the active form.
    private static Form1 Open()
    {
        var form = new Form1();
        form.Show();
        // Pumps pending messages so the newly shown window exists before its handle is published.
        Application.DoEvents();
        var display = XOpenDisplay(IntPtr.Zero);
        var handle = form.Handle;
        // Format 32 with count 1 writes one 32-bit item, taken from the handle passed by ref. Mode
        // 0 replaces any earlier value.
        XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)XA_WINDOW, 32, 0, ref handle, 1);
        XCloseDisplay(display);
        return form;
    }

    [Fact]
    public void EnterShowsModbusCrcLowByteFirstAndSecondEnterClears()
    {
        using var form = Open();
        SendKeys.SendWait("01030000000A{ENTER}");
        Assert.Equal("C5CD", form.Controls["lb_crc"].Text);

        SendKeys.SendWait("{ENTER}");
        Assert.Equal("0", form.Controls["lb_crc"].Text);
        Assert.Equal("", form.Controls["txt_crc"].Text);
    }

    [Fact]
    public void CalculationButtonShowsCrcAndClaerClears()
    {
        using var form = Open();
        // No Enter is sent, so the CRC here comes only from the button click.
        SendKeys.SendWait("010300000001");
        ((Button)form.Controls["btn_cal"]).PerformClick();
        Assert.Equal("840A", form.Controls["lb_crc"].Text);

        ((Button)form.Controls["button1"]).PerformClick();
        Assert.Equal("0", form.Controls["lb_crc"].Text);
        Assert.Equal("", form.Controls["txt_crc"].Text);
    }

    [Fact]
    public void EnterOnEmptyBoxResetsSoNextEnterCalculates()
    {
        using var form = Open();
        // The first Enter shows a result. {BS 12} then deletes the twelve typed characters, and
        // the second Enter on the empty box resets the label to "0" instead of acting as a clear.
        SendKeys.SendWait("01030000000A{ENTER}{BS 12}{ENTER}");
        Assert.Equal("0", form.Controls["lb_crc"].Text);

        // After that reset, Enter computes again rather than clearing.
        SendKeys.SendWait("010300000001{ENTER}");
        Assert.Equal("840A", form.Controls["lb_crc"].Text);
    }
}
