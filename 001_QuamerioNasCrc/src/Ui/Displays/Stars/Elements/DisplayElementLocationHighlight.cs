/*
 * Draws a small green square at a geographic location announced by a LocationHighlighted event,
 * and dims it on a few timer ticks so it briefly blinks. The event handler stores the location,
 * resets the phase counter and starts a half-second DispatcherTimer. Each tick advances the phase
 * until it reaches 10, and the next tick stops the timer. Render reads the location and phase on
 * every frame. A cleared event nulls the location, so the next Render stops the timer and draws
 * nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Avalonia.Threading;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementLocationHighlight : IDisplayElement, IDisposable
{
    private const int BLINK_INTERVAL = 500;

    private readonly StarsDisplayContext mDisplayContext;
    private readonly DispatcherTimer mBlinkTimer = new() { Interval = TimeSpan.FromMilliseconds(BLINK_INTERVAL) };
    private GeoPoint? mHighlightWorldLocation;
    /// <summary>
    /// Stays 0 until the first highlight; the handler sets it to 1 and ticks raise it to at most
    /// 10.
    /// </summary>
    private int mBlinkPhase = 0;

    public DisplayElementLocationHighlight(StarsDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        mBlinkTimer.Tick += (_, _) => AdvanceBlinkPhase();
        mZCoord = -StarsDisplay.Z_DEPTH_TOOLS;

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(LocationHighlighted evt)
    {
        mHighlightWorldLocation = evt.Location;
        mBlinkPhase = 1;
        mBlinkTimer.Start();
    }

    [SuppressMessage("Roslyn", "IDE0060", Justification = "Replace with proper implementation when required.")]
    public void HandleEvent(LocationHighlightCleared evt) => mHighlightWorldLocation = null;

    private void AdvanceBlinkPhase()
    {
        // Starting from 1, nine ticks reach 10 and the tenth tick stops the timer, about five
        // seconds at 500 ms per tick.
        if (mBlinkPhase < 10)
        {
            mBlinkPhase++;
        }
        else
        {
            mBlinkTimer.Stop();
        }
    }

    public void Render()
    {
        if (mHighlightWorldLocation == null)
        {
            mBlinkTimer.Stop();
            return;
        }

        // A zero tools brightness skips drawing but leaves the timer running.
        if (mDisplayContext.Settings.CurrentPrefSet.BrightnessTls == 0)
            return;

        var point = mDisplayContext.Engine.GeoPointToPoint(mHighlightWorldLocation);
        var alpha = 100;
        // Phases 3, 6 and 9 drop alpha to 50, giving three dim flashes; every other phase,
        // including 10 after the timer stops, draws at 100.
        switch (mBlinkPhase)
        {
            case 3:
            case 6:
            case 9:
                alpha = 50;
                break;
        }

        // The 8x8 square is centred on the screen point: (100, 200) gives a square spanning
        // 96..104 by 196..204.
        var symbolBounds = new Rectangle(point.X - 4, point.Y - 4, 8, 8);
        var color = RenderUtils.ApplyColorBrightness(Color.Green, alpha, 0);
        mDisplayContext.Engine.RenderQuad(symbolBounds, mZCoord, color);
    }

    #region IDisposable implementation

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;
        if (disposing)
        {
            // Unregister from all events
            EventBus.Unregister(this);
            mBlinkTimer.Stop();
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this); // Tell the garbage collector this object doesn't need to be finalized
    }

    private bool mIsDisposed;
    private readonly double mZCoord;

    #endregion
}
