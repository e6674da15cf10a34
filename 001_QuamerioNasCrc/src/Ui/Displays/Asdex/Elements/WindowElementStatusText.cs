
/*
 * Draws the status line along the top or bottom edge of the ASDEX display, showing connection
 * warnings, the UTC time and the airport's METAR, and handles clicks on it. The constructor seeds
 * the METAR from the repository and registers for events, and Initialize then asks the repository
 * to monitor that airport. When a METAR with a different timestamp arrives, the element marks it
 * new and starts a 500 ms blink timer that flips the METAR text between full and dimmed color. A
 * click on the line, or a NewMetarAcknowledged event for the airport, stops the blink. Render
 * records the line's screen rectangle, which HandleMouseDown uses for hit testing; with no METAR
 * pending, a click toggles between the raw METAR and a wind/altimeter summary.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Crc.Events;

using System.Drawing;
using System.Timers;

using Serilog;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using Timer = System.Timers.Timer;

namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

using Common;

public class WindowElementStatusText : WindowElement, IDisplayElement, IInputSink
{
    private const int PADDING = 4;
    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);

    public int InputPriority { get; }
    private readonly double mZCoord;
    private readonly IMetarRepository mMetarRepository;
    private readonly ISessionManager mSessionManager;
    private readonly INetworkClient mNetworkClient;
    /// <summary>
    /// Full-width rectangle of the last rendered status line; empty while the line is hidden, so
    /// HandleMouseDown ignores clicks then.
    /// </summary>
    private Rectangle mBoundingBox = Rectangle.Empty;
    /// <summary>
    /// Menu bounds from the latest DcbResized event, used to keep the text clear of the DCB; empty
    /// until one arrives.
    /// </summary>
    private Rectangle mDcbBounds = Rectangle.Empty;

    // To see if there's a new metar we're waiting on them to acknowledge
    private Metar? mMetar;
    /// <summary>
    /// True from receipt of a changed METAR until its acknowledgement; drives the blink and decides
    /// what a click does.
    /// </summary>
    private bool mMetarIsNew = false;

    public WindowElementStatusText(AsdexDisplayContext displayContext, AsdexWindow window, IMetarRepository metarRepository, ISessionManager sessionManager, IAsdexWindowManager windowManager, INetworkClient networkClient) : base(displayContext, window, windowManager)
    {
        mMetarRepository = metarRepository;
        mSessionManager = sessionManager;
        mNetworkClient = networkClient;

        InputPriority = 3;
        mZCoord = -3.0;

        // mBlinkTimer is declared further down, but field initializers run before the constructor
        // body, so the timer already exists here.
        mBlinkTimer.Elapsed += BlinkTimer_Tick;

        if (mDisplayContext.IcaoId != null)
        {
            mMetar = mMetarRepository.GetMetar(mDisplayContext.IcaoId);
        }

        EventBus.Register(this, DisplaySettings.EventScope);
    }

    public void HandleEvent(DcbResized e)
    {
        mDcbBounds = e.CurrentMenuBounds;
    }

    public void HandleEvent(MetarReceived evt)
    {
        // Reports for other stations are ignored.
        if (evt.Metar.StationId != mDisplayContext.IcaoId)
        {
            return;
        }

        // If we change the metar then check to see if it is also an update to the shown metar.
        if (mMetar != null && evt.Metar.DateStamp != mMetar.DateStamp)
        {
            //we have an update, wait until it is acknowledged to adjust vis to state
            mMetarIsNew = true;
            mBlinkTimer.Start();
        }
        mMetar = evt.Metar;
    }

    public void HandleEvent(NewMetarAcknowledged evt)
    {
        // An acknowledgement for this airport clears the flag and stops the blink; the redraw
        // restores full color even if the timer stopped in the dim phase, because dimming also
        // requires the flag.
        if (evt.AirportId == mDisplayContext.IcaoId)
        {
            mMetarIsNew = false;
            mBlinkTimer.Stop();
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }
    }

    /// <summary>
    /// Fires every 500 ms while running; each tick toggles mBlinkOn and requests a redraw, giving
    /// one dim/bright cycle per second.
    /// </summary>
    private readonly Timer mBlinkTimer = new()
    {
        Interval = 500,
        AutoReset = true,
    };
    private bool mBlinkOn = true;

    private void BlinkTimer_Tick(object? sender, EventArgs e)
    {
        mBlinkOn = !mBlinkOn;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    public async Task Initialize()
    {
        if (mDisplayContext.IcaoId != null)
        {
            await mMetarRepository.MonitorMetar(mDisplayContext.IcaoId);
        }
    }

    public void Render()
    {
        if (!DisplaySettings.ShowStatusText)
        {
            // Clearing the box here keeps clicks from hitting a line that is no longer drawn.
            mBoundingBox = Rectangle.Empty;
            return;
        }

        // Show system warnings for things that might hamper display operations
        // FSD and Network connection states are most important because no data may be available
        List<TextFragment> textFragments = [];
        // The FSD warning is independent; of DISCONNECTED, OBSERVING and INACTIVE at most one
        // appears, checked in that order.
        if (!mSessionManager.CurrentSession.IsConnected)
        {
            textFragments.Add(new TextFragment("FSD LINK DOWN   ", Color.Red, default, null, false, false));
        }

        // Non-connected stuff
        if (!mNetworkClient.IsConnected)
        {
            textFragments.Add(new TextFragment("DISCONNECTED   ", Color.Red, default, null, false, false));
        }
        else if (mSessionManager.CurrentSession.IsObserver)
        {
            textFragments.Add(new TextFragment("OBSERVING   ", Color.Yellow, default, null, false, false));
        }
        else if (!mSessionManager.CurrentSession.IsServerSessionActive)
        {
            textFragments.Add(new TextFragment("INACTIVE   ", Color.Yellow, default, null, false, false));
        }

        // Show the time
        textFragments.Add(new TextFragment(DateTime.UtcNow.ToString("HHmm/ss"), sColorText, default, null, false, false));

        textFragments.Add(new TextFragment("   ", sColorText, default, null, false, false)); // Space between time and wx

        // Dimmed to brightness 50 only during the off phase of a pending METAR's blink; otherwise
        // full green.
        var metarColor = mMetarIsNew && !mBlinkOn ? RenderUtils.ApplyColorBrightness(sColorText, 50, 0) : sColorText;
        // Without a METAR a placeholder shows; otherwise the raw text or wind plus altimeter,
        // trimmed so an empty part leaves no stray spaces at the ends.
        textFragments.Add(mMetar == null
            ? new TextFragment("NO METAR AVAILABLE", metarColor, default, null, false, false)
            : DisplaySettings.ShowFullMetar
                ? new TextFragment(mMetar.RawMetar, metarColor, default, null, false, false)
                : new TextFragment((mMetar.Wind + "   " + mMetar.GetAltimeterString(true)).Trim(), metarColor, default, null, false, false));

        var block = new TextBlock(textFragments);
        // Text height is measured first because bottom placement and the hit area both need it.
        var stringSize = Engine.MeasureText(block, FontType.Asdex, DisplaySettings.StatusTextFontSize);
        var baseWindowHeight = stringSize.Height;

        // If the DCB is on the left, move the text over so there is no overlap
        var startX = CurrentPrefSet.DcbPosition == DcbPosition.Left ? mDcbBounds.Width + PADDING : PADDING;

        // Move the text depending on the DCB position
        var bottomDcbHeight = CurrentPrefSet.DcbPosition == DcbPosition.Bottom ? mDcbBounds.Height : 0;
        var topDcbHeight = CurrentPrefSet.DcbPosition == DcbPosition.Top ? mDcbBounds.Height + PADDING : PADDING;

        // Bottom example: display height 1000, bottom DCB 60 and text height 20 give startY 1000 -
        // 60 - 20 - 4 = 916; at the top the DCB height plus padding is used instead.
        var startY = DisplaySettings.StatusTextAtTop ? topDcbHeight : mWindowManager.DisplaySize.Height - bottomDcbHeight - baseWindowHeight - PADDING;
        Point displayPoint = new(startX, startY);

        // Visualize the text itself.
        Engine.RenderText(block, displayPoint, mZCoord + 0.1f, FontType.Asdex, DisplaySettings.StatusTextFontSize);

        var boundaryHeight = (PADDING*2) + baseWindowHeight;
        // The hit area spans the full display width and its height is the text height plus padding
        // on both sides.
        mBoundingBox = new Rectangle(0, startY, mWindowManager.DisplaySize.Width, boundaryHeight);
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // The click is tested against the cursor position converted to display coordinates, not
        // against the event arguments.
        var pt = mWindowManager.ScreenToDisplay(GCursor.Position);
        if (!DisplaySettings.ShowStatusText || !mBoundingBox.Contains(pt))
        {
            return false;
        }

        // A pending METAR turns the click into an acknowledgement published for other listeners;
        // only without one does the click toggle the full METAR. Returning true marks the click as
        // handled.
        if (mMetarIsNew)
        {
            mMetarIsNew = false;
            mBlinkTimer.Stop();
            // ACK the new metar
            EventBus.Publish(this, new NewMetarAcknowledged(mDisplayContext.IcaoId ?? ""));
        }
        else
        {
            DisplaySettings.ShowFullMetar = !DisplaySettings.ShowFullMetar;
        }
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated Dispose calls return at once.
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            // Unregistering and detaching the tick handler stop events and timer ticks from
            // reaching a disposed element.
            EventBus.Unregister(this);

            mBlinkTimer.Elapsed -= BlinkTimer_Tick;
            mBlinkTimer.Dispose();
        }
        base.Dispose(disposing);
    }
}
