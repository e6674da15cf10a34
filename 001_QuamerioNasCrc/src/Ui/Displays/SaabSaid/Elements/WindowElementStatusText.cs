/*
 * Draws a one-line status strip on the display showing connection warnings, the current UTC time
 * and the airport's METAR, positioned clear of the DCB menu. The METAR is read from the repository
 * at construction and then replaced by MetarReceived events from the event bus. A METAR with a new
 * date stamp starts a 500 ms timer that dims and restores the METAR text until it is acknowledged,
 * either by a click here or by a NewMetarAcknowledged event. Render records the strip's bounds,
 * which HandleMouseDown uses to claim clicks. Initialize must be awaited separately to start METAR
 * monitoring.
 */
using System.Drawing;
using System.Timers;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Timer = System.Timers.Timer;
using Quamerio.Nas.Render.Engine.Utils;
using Metar = Quamerio.Nas.Common.Metar;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

/// <summary>
///     Top left corner status text.
/// </summary>
public class WindowElementStatusText : WindowElement, IDisplayElement, IInputSink
{
    private const int PADDING = 4;
    private static readonly Color sColorText = Color.FromArgb(0, 248, 0);

    private readonly double mZCoord;
    private readonly IMetarRepository mMetarRepository;
    private readonly ISessionManager mSessionManager;
    private readonly INetworkClient mNetworkClient;

    private Metar? mMetar;

    private Rectangle mBoundingBox = Rectangle.Empty;

    /// <summary>
    /// Runs only while a new METAR is unacknowledged; System.Timers.Timer raises Elapsed on a
    /// thread-pool thread when no SynchronizingObject is set.
    /// </summary>
    private readonly Timer mBlinkTimer = new() { Interval = 500 };
    /// <summary>
    /// Set only by SaabSaidDcbResized, so until that event arrives the text is offset by bare
    /// padding.
    /// </summary>
    private Rectangle mDcbBounds = Rectangle.Empty;
    private bool mBlinkOn = true;
    private bool mMetarIsNew;

    public WindowElementStatusText(SaabSaidDisplayContext displayContext, SaabSaidWindow window, IMetarRepository metarRepository,
        ISessionManager sessionManager, ISaabSaidWindowManager windowManager, INetworkClient networkClient)
        : base(displayContext, window, windowManager)
    {
        mMetarRepository = metarRepository;
        mSessionManager = sessionManager;
        mNetworkClient = networkClient;
        InputPriority = 3;

        mZCoord = -3;
        mBlinkTimer.Elapsed += BlinkTimer_Tick;

        // fetch initial metar from repository
        if (mDisplayContext.IcaoId is not null)
            mMetar = mMetarRepository.GetMetar(mDisplayContext.IcaoId);

        EventBus.Register(this, DisplaySettings.EventScope);
    }

    public void HandleEvent(SaabSaidDcbResized e)
    {
        mDcbBounds = e.CurrentMenuBounds;
    }

    public void HandleEvent(MetarReceived evt)
    {
        // Blinking needs an earlier METAR to compare against, so the first METAR after an empty
        // start is shown without highlight.
        if (evt.Metar.StationId == mDisplayContext.IcaoId)
        {
            // If the new metar has a different date stamp, start blinking to highlight the new metar.
            if (mMetar is not null && evt.Metar.DateStamp != mMetar.DateStamp)
            {
                mMetarIsNew = true;
                mBlinkTimer.Start();
            }
            // Replaced even when the date stamp is unchanged, so the text updates without
            // blinking.
            mMetar = evt.Metar;
        }
    }

    public void HandleEvent(NewMetarAcknowledged evt)
    {
        if (evt.AirportId == mDisplayContext.IcaoId)
        {
            mMetarIsNew = false;
            mBlinkTimer.Stop();
            // Requests a redraw so the dimmed phase disappears at once instead of waiting for the
            // next update.
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }
    }

    private void BlinkTimer_Tick(object? sender, EventArgs e)
    {
        // Render dims the METAR only while it is new and this flag is off, so the text is dim for
        // 500 ms and normal for 500 ms.
        mBlinkOn = !mBlinkOn;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    public async Task Initialize()
    {
        // start monitoring weather
        if (mDisplayContext.IcaoId is not null) await mMetarRepository.MonitorMetar(mDisplayContext.IcaoId);
    }

    public void Render()
    {
        if (!DisplaySettings.ShowStatusText)
        {
            // An empty box keeps clicks from landing on a strip that is not drawn.
            mBoundingBox = Rectangle.Empty;
            return;
        }

        List<TextFragment> fragments = [];

        // check for connection issues
        if (!mSessionManager.CurrentSession.IsConnected) fragments.Add(new TextFragment("FSD LINK DOWN   ", Color.Red));
        // The FSD warning can appear alongside one of these states; the network state outranks
        // observer, which outranks inactive.
        if (!mNetworkClient.IsConnected)
            fragments.Add(new TextFragment("DISCONNECTED   ", Color.Red));
        else if (mSessionManager.CurrentSession.IsObserver)
            fragments.Add(new TextFragment("OBSERVING   ", Color.Yellow));
        else if (!mSessionManager.CurrentSession.IsServerSessionActive)
            fragments.Add(new TextFragment("INACTIVE   ", Color.Yellow));

        // time
        fragments.Add(new TextFragment($"{DateTime.UtcNow:HHmm/ss}", sColorText));
        fragments.Add(new TextFragment("   ", sColorText));

        // metar
        Color colorTextHighlight = mMetarIsNew && !mBlinkOn ? RenderUtils.ApplyColorBrightness(sColorText, 50) : sColorText;
        if (mMetar is null)
            fragments.Add(new TextFragment("NO METAR AVAILABLE", colorTextHighlight));
        else if (DisplaySettings.ShowFullMetar)
            fragments.Add(new TextFragment(mMetar.RawMetar, colorTextHighlight));
        else
            fragments.Add(new TextFragment($"{mMetar.Wind}   {mMetar.GetAltimeterString(true)}".Trim(), colorTextHighlight));

        // do math for positioning
        Size size = Engine.MeasureText(new TextBlock(fragments), FontType.SaabSaid, DisplaySettings.StatusTextFontSize);
        int textHeight = size.Height;

        int xPos = CurrentPrefSet.DcbPosition == DcbPosition.Left ? mDcbBounds.Width + PADDING : PADDING;
        int topOffset = CurrentPrefSet.DcbPosition == DcbPosition.Top ? mDcbBounds.Height + PADDING : PADDING;
        int bottomOffset = CurrentPrefSet.DcbPosition == DcbPosition.Bottom ? mDcbBounds.Height : 0;
        // For example, DCB at bottom with height 40, display height 1000 and text height 16 gives
        // 1000 - 40 - 16 - 4 = 940; DCB at top with height 40 and top placement gives 44.
        int yPos = DisplaySettings.StatusTextAtTop ? topOffset : mWindowManager.DisplaySize.Height - bottomOffset - textHeight - PADDING;

        Point topLeft = new(xPos, yPos);
        Engine.RenderText(new TextBlock(fragments), topLeft, mZCoord + 0.1f, FontType.SaabSaid, DisplaySettings.StatusTextFontSize, true);

        int bottomWidth = PADDING + textHeight + PADDING;
        // The box spans the full display width and padding plus text height plus padding, so a
        // click anywhere across that row counts.
        mBoundingBox = new Rectangle(0, yPos, mWindowManager.DisplaySize.Width, bottomWidth);
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // Uses the global cursor position converted to display coordinates rather than the event
        // arguments.
        Point mousePosition = mWindowManager.ScreenToDisplay(GCursor.Position);
        if (!DisplaySettings.ShowStatusText || !mBoundingBox.Contains(mousePosition)) return false;
        // A click on a blinking METAR only acknowledges it; a later click toggles between full and
        // short METAR.
        if (mMetarIsNew)
        {
            mMetarIsNew = false;
            mBlinkTimer.Stop();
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
        if (mIsDisposed)
            return;

        if (disposing)
        {
            // Unregistering stops further events reaching this element; the timer is detached and
            // released only when disposing explicitly.
            EventBus.Unregister(this);
            mBlinkTimer.Elapsed -= BlinkTimer_Tick;
            mBlinkTimer.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Fixed at 3 by the constructor.
    /// </summary>
    public int InputPriority { get; }
}
