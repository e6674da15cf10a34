/*
 * Draws the tower cab status band: connection warnings, the UTC clock and the station's METAR on
 * one line, plus a command-input or response line. A left click on the band either acknowledges a
 * new METAR or switches between raw and short METAR text. When a MetarReceived event has a
 * different date stamp from the held METAR, it is marked new and a 500 ms timer starts. The timer
 * flips the blink phase and requests a redraw until a click or a NewMetarAcknowledged event stops
 * it. Render stores the band's rectangle, and HandleMouseDown hit-tests clicks against the
 * rectangle from the last render.
 */
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Timers;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using IInputManager = Quamerio.Nas.Crc.Ui.Displays.TowerCab.Input.IInputManager;
using Metar = Quamerio.Nas.Common.Metar;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public class DisplayElementStatusText : BaseDisplayElement, IDisplayElement, IInputSink
{
    private const int PADDING = 4;
    private const int LINE_SPACING = 4;

    private readonly double mZCoord;
    /// <summary>
    /// AutoReset makes the timer repeat every 500 ms until it is stopped, and its Elapsed handler
    /// runs on a thread-pool thread.
    /// </summary>
    private readonly System.Timers.Timer mBlinkTimer = new() { Interval = 500, AutoReset = true };
    /// <summary>
    /// Render rewrites this each frame. It is Rectangle.Empty when nothing was drawn, so clicks
    /// miss it.
    /// </summary>
    private Rectangle mBoundingBox;
    private Metar? mMetar;
    private bool mBlinkOn = true;
    /// <summary>
    /// Set when a replacement METAR with a new date stamp arrives; cleared by a click or by an
    /// acknowledgment event for this airport.
    /// </summary>
    private bool mMetarIsNew;
    private readonly IMetarRepository mMetarRepository;
    private readonly IInputManager mInputManager;
    private readonly INetworkClient mNetworkClient;
    private readonly ISessionManager mSessionManager;
    private static readonly Color mColorVfr = Color.Lime;
    private static readonly Color mColorMvfr = Color.FromArgb(40, 80, 255);
    private static readonly Color mColorIfr = Color.Red;
    private static readonly Color mColorLifr = Color.Magenta;
    /// <summary>
    /// With no METAR the text uses the IFR red. Any condition other than Mvfr, Ifr or Lifr gets the
    /// VFR lime.
    /// </summary>
    private Color MetarColor => mMetar is null ? mColorIfr : mMetar.Conditions switch
    {
        MetarCondition.Mvfr => mColorMvfr,
        MetarCondition.Ifr => mColorIfr,
        MetarCondition.Lifr => mColorLifr,
        _ => mColorVfr
    };
    public int InputPriority { get; }

    public DisplayElementStatusText(TowerCabDisplayContext displayContext, IMetarRepository metarRepository, IInputManager inputManager,
        INetworkClient networkClient, ISessionManager sessionManager) : base(displayContext)
    {
        mMetarRepository = metarRepository;
        mInputManager = inputManager;
        mNetworkClient = networkClient;
        mSessionManager = sessionManager;
        InputPriority = 1;
        // Render places text at -0.9 and the backing quad at -1, keeping them at separate depths.
        mZCoord = -1;
        mBlinkTimer.Elapsed += BlinkTimer_Tick;

        // Seeding from the repository lets the first render show a METAR before any event arrives.
        // Without an ICAO ID the element shows "NO METAR AVAILABLE".
        if (mDisplayContext.IcaoId is not null)
        {
            mMetar = mMetarRepository.GetMetar(mDisplayContext.IcaoId);
        }

        EventBus.Register(this, DisplaySettings.EventScope);
    }

    public void HandleEvent(MetarReceived evt)
    {
        if (evt.Metar.StationId == mDisplayContext.IcaoId)
        {
            // The first METAR (mMetar null) never blinks. A repeat with the same DateStamp does
            // not restart blinking either.
            if (mMetar is not null && evt.Metar.DateStamp != mMetar.DateStamp)
            {
                mMetarIsNew = true;
                mBlinkTimer.Start();
            }
            mMetar = evt.Metar;
        }
    }

    /// <summary>
    /// Lets an acknowledgment published elsewhere for the same airport stop this element's blinking
    /// too.
    /// </summary>
    public void HandleEvent(NewMetarAcknowledged evt)
    {
        if (evt.AirportId == mDisplayContext.IcaoId)
        {
            mMetarIsNew = false;
            mBlinkTimer.Stop();
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
        }
    }

    private void BlinkTimer_Tick(object? sender, EventArgs e)
    {
        // In the off phase, Render dims the METAR colour to brightness 50.
        mBlinkOn = !mBlinkOn;
        EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);
    }

    public override async Task Initialize()
    {
        if (mDisplayContext.IcaoId is not null)
        {
            await mMetarRepository.MonitorMetar(mDisplayContext.IcaoId);
        }
    }

    public override void Render()
    {
        var elements = new List<TextFragment>();

        if (DisplaySettings.ShowStatusText)
        {
            if (!mSessionManager.CurrentSession.IsConnected)
            {
                // This check is independent of the chain below, so it can appear together with one
                // of DISCONNECTED, OBSERVING or INACTIVE. At most one of those three is added.
                elements.Add(new("FSD LINK DOWN   ", Color.Red));
            }
            if (!mNetworkClient.IsConnected)
            {
                elements.Add(new("DISCONNECTED   ", Color.Red));
            }
            else if (mSessionManager.CurrentSession.IsObserver)
            {
                elements.Add(new("OBSERVING   ", Color.Yellow));
            }
            else if (!mSessionManager.CurrentSession.IsServerSessionActive)
            {
                elements.Add(new("INACTIVE   ", Color.Yellow));
            }

            // For example, 14:05:09 UTC is formatted as "1405/09".
            elements.Add(new(DateTime.UtcNow.ToString("HHmm/ss"), DisplaySettings.StatusTextColor));
            elements.Add(new("   ", DisplaySettings.StatusTextColor));

            var color = mMetarIsNew && !mBlinkOn ? RenderUtils.ApplyColorBrightness(MetarColor, 50) : MetarColor;
            if (mMetar is null)
            {
                elements.Add(new("NO METAR AVAILABLE", color));
            }
            else if (DisplaySettings.ShowFullMetar)
            {
                elements.Add(new(mMetar.RawMetar, color));
            }
            else
            {
                // Trim removes the three-space gap when Wind or the altimeter string is empty.
                elements.Add(new((mMetar.Wind + "   " + mMetar.GetAltimeterString(true)).Trim(), color));
            }
        }

        // The command line is built even when ShowStatusText is off, so it can still be drawn
        // alone.
        var commandElements = new List<TextFragment>();
        if (mInputManager.HasCommandInput)
        {
            commandElements.Add(new(mInputManager.CommandInput!, DisplaySettings.StatusTextColor));
        }
        else if (!string.IsNullOrEmpty(mInputManager.CommandResponse))
        {
            commandElements.Add(new(mInputManager.CommandResponse, DisplaySettings.StatusTextColor));
        }

        // Only the status fragments are measured, and their height is reused for the command line.
        var textSize = mDisplayContext.Engine.MeasureText(elements, FontType.TowerCab, DisplaySettings.StatusTextFontSize);
        var height = textSize.Height;
        // At the bottom, a height of 20 on a 600-pixel display gives Y = 600 - 20 - 4 = 576.
        var loc = new Point(PADDING, DisplaySettings.StatusTextAtTop ? PADDING : (mDisplayContext.Size.Height - height) - PADDING);
        var rendered = 0;
        if (elements.Count > 0)
        {
            mDisplayContext.Engine.RenderText(new TextBlock(elements), loc, mZCoord + 0.1f, FontType.TowerCab, DisplaySettings.StatusTextFontSize, false);
            rendered++;


            if (DisplaySettings.StatusTextAtTop)
            {
                // At the top the next line goes below; at the bottom it goes above, so the command
                // line sits over the status line.
                loc.Y += height + 4;
            }
            else
            {
                loc.Y -= height + LINE_SPACING;
            }
        }

        if (commandElements.Count > 0)
        {
            mDisplayContext.Engine.RenderText(new TextBlock(commandElements), loc, mZCoord + 0.1f, FontType.TowerCab, DisplaySettings.StatusTextFontSize, false);
            rendered++;
        }

        if (rendered > 0)
        {
            // Two lines of height 20 give 4 + 40 + 4 + 4 = 52 pixels.
            var metricHeight = (PADDING + (rendered * height) + (LINE_SPACING * (rendered - 1)) + PADDING);
            if (DisplaySettings.StatusTextAtTop)
            {
                mBoundingBox = new(0, 0, mDisplayContext.Size.Width, metricHeight);
            }
            else
            {
                mBoundingBox = new(0, mDisplayContext.Size.Height - metricHeight + 1, mDisplayContext.Size.Width, metricHeight);
            }

            // An alpha of 204 makes the black backing about 80% opaque behind the text.
            mDisplayContext.Engine.RenderQuad(mBoundingBox, mZCoord, Color.FromArgb(204, Color.Black));
        }
        else
        {
            mBoundingBox = Rectangle.Empty;
        }
    }

    public bool HandleMouseDown(CRCMouseEventArgs e)
    {
        // A click that lands only on a command-only band is ignored because ShowStatusText is off.
        // A non-left click inside the band returns false so other sinks can take it.
        if (DisplaySettings.ShowStatusText && mBoundingBox.Contains(e.Location))
        {
            if (e.Button != MouseButton.Left)
            {
                return false;
            }

            if (mMetarIsNew)
            {
                mMetarIsNew = false;
                mBlinkTimer.Stop();
                // A null ICAO ID is published as an empty airport ID.
                EventBus.Publish(this, new NewMetarAcknowledged(mDisplayContext.IcaoId ?? ""));
            }
            else
            {
                DisplaySettings.ShowFullMetar = !DisplaySettings.ShowFullMetar;
            }
            EventBus.Publish(this, DisplayUpdateRequested.Instance, DisplaySettings.EventScope);

            // Returning true marks the click as consumed.
            return true;
        }

        return false;
    }

    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            // The handler is detached before disposal so that no tick publishes after the element
            // is gone.
            mBlinkTimer.Elapsed -= BlinkTimer_Tick;
            mBlinkTimer.Dispose();
        }

        base.Dispose(disposing);
    }
}
