/*
 * Shows a blinking 8x8 square at the location from the latest LocationHighlighted event until a
 * ClearKeyPressed event clears it. A 500 ms timer advances a phase counter from 1 to 10, and
 * Render picks the colour from that phase. It is dim green on phases 3, 6 and 9 and system green
 * on the others, and at phase 10 the timer stops and the square stays in the scope-marker colour.
 * The view registers on the event bus when constructed, and Dispose unregisters it and stops the
 * timer.
 */
using Avalonia.Threading;
using System;
using System.Drawing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Quamerio;

public class ViewLocationHighlight : ViewBase, IDisposable
{
    /// <summary>
    /// From phase 1, phase 10 is reached after nine ticks, about 4.5 seconds.
    /// </summary>
    private const int BLINK_INTERVAL = 500;

    private readonly DispatcherTimer mBlinkTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(BLINK_INTERVAL)
    };

    private bool mIsDisposed;
    private GeoPoint mHighlightedLocation;
    private int mBlinkPhase = 0;
    /// <summary>
    /// Recomputed on each access, so precedence changes in the settings apply immediately.
    /// </summary>
    double ZIndex => DisplayPrecedenceManager.DisplayPrecedence.Annotations.GetZIndex(DisplaySettings);

    public ViewLocationHighlight(EramDisplayContext displayContext,
        IStyleManager styleManager) : base(displayContext, styleManager)
    {
        mBlinkTimer.Tick += BlinkTimer_Tick;
        
        EventBus.Register(this, EventScope);
    }

    public void HandleEvent(ClearKeyPressed a)
    {
        // The timer is stopped on the next Render, not here.
        mHighlightedLocation = null;
    }
    
    public void HandleEvent(LocationHighlighted evt)
    {
        mHighlightedLocation = evt.Location;
        // Resetting to phase 1 restarts the blink sequence even if an earlier highlight had
        // finished.
        mBlinkPhase = 1;
        mBlinkTimer.Start();
    }

    private void BlinkTimer_Tick(object sender, EventArgs e)
    {
        // The phase stops at 10, which Render treats as steady.
        if (mBlinkPhase < 10)
        {
            mBlinkPhase++;
        }
    }

    public override void Render()
    {
        if (mHighlightedLocation is null)
        {
            if (mBlinkTimer.IsEnabled)
            {
                mBlinkTimer.Stop();
            }

            return;
        }

        var pt = Engine.GeoPointToPoint(mHighlightedLocation);
        
        var color = mStyles.ScopeMarkerLocations.ForegroundColor;
        switch (mBlinkPhase)
        {
            case 3:
            case 6:
            case 9:
                color = EramColor.Green.GetDimColor();
                break;
            case 10:
                // Phase 10 stops the timer and leaves the colour as the scope-marker style colour.
                mBlinkTimer.Stop();
                break;
            default:
                color = EramColor.SystemGreen.GetColor();
                break;
        }

        // The square is centred on the location's screen point.
        Engine.RenderQuad(new RectangleF(pt.X - 4, pt.Y - 4, 8, 8), ZIndex, color);
    }
    
    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
            mBlinkTimer.Stop();
        }

        mIsDisposed = true;
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
