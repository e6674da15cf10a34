/*
 * Draws a gray vignette around the tower position whose clear radius follows the station's
 * reported visibility. Visibility in statute miles becomes a target in feet; 10 miles or more, or
 * a missing value, counts as 60,000 feet. On each 100 ms tick of mFadeTimer, the drawn value
 * mVisibilityInFeet moves 10 feet toward the target. Initialize seeds both values from the
 * repository's METAR, and MetarReceived sets a new target and starts the fade. Render uses the
 * current value unless the context's UnlimitedVisibility flag is set; a Disconnected event clears
 * that flag.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Timers;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Weather;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

public class DisplayElementVisibilityMask : BaseDisplayElement, IDisplayElement
{
    private const int MAX_VISIBILITY_IN_FEET = 60_000;
    private const int CHANGE_STEP = 10;
    private const int FADE_DEPTH_MIN = 150;
    private const int FADE_DEPTH_MAX = 300;
    private const int FADE_DEPTH_MIN_RANGE = 300;
    private const int FADE_DEPTH_MAX_RANGE = 500;
    private static readonly Color sColorCloud = Color.FromArgb(255, 160, 160, 160);

    /// <summary>
    /// Elapsed runs on a thread-pool thread and repeats every 100 ms until the target is reached.
    /// </summary>
    private readonly System.Timers.Timer mFadeTimer = new() { Interval = 100, AutoReset = true };
    private readonly IMetarRepository mMetarRepository;
    private readonly double mZCoord;
    private int mTargetVisibilityInFeet = MAX_VISIBILITY_IN_FEET;
    /// <summary>
    /// Stays null until a first visibility is known; Render falls back to the target meanwhile.
    /// </summary>
    private int? mVisibilityInFeet;
    public int InputPriority { get; }

    public DisplayElementVisibilityMask(TowerCabDisplayContext displayContext, IMetarRepository metarRepository) : base(displayContext)
    {
        mMetarRepository = metarRepository;
        mZCoord = -2;

        EventBus.Register(this, mDisplayContext.EventScope);
        mFadeTimer.Elapsed += FadeTimer_Tick;
    }

    public override async Task Initialize()
    {
        if (mDisplayContext.IcaoId is not null)
        {
            var metar = mMetarRepository.GetMetar(mDisplayContext.IcaoId);
            if (metar is not null)
            {
                var vis = metar.Visibility ?? 10;
                if (vis >= 10)
                {
                    mTargetVisibilityInFeet = MAX_VISIBILITY_IN_FEET;
                }
                else
                {
                    mTargetVisibilityInFeet = (int)GeoCalc.StatuteMilesToFeet(vis);
                }

                // The seeded value starts at the target, so there is no fade on load.
                mVisibilityInFeet = mTargetVisibilityInFeet;
            }
            await mMetarRepository.MonitorMetar(mDisplayContext.IcaoId);
        }
    }

    public void HandleEvent(Disconnected _)
    {
        // Clearing the flag makes Render return to the METAR-driven radius.
        mDisplayContext.UnlimitedVisibility = false;
    }

    public void HandleEvent(MetarReceived evt)
    {
        if (evt.Metar.StationId != mDisplayContext.IcaoId)
        {
            return;
        }

        var vis = evt.Metar.Visibility ?? 10;
        if (vis >= 10)
        {
            mTargetVisibilityInFeet = MAX_VISIBILITY_IN_FEET;
        }
        else
        {
            mTargetVisibilityInFeet = (int)GeoCalc.StatuteMilesToFeet(vis);
        }

        if (mVisibilityInFeet is null)
        {
            // The first known value jumps straight to the target instead of fading.
            mVisibilityInFeet = mTargetVisibilityInFeet;
        }
        else
        {
            mFadeTimer.Start();
        }
    }

    private void FadeTimer_Tick(object? sender, EventArgs e)
    {
        if (mVisibilityInFeet is null)
        {
            mVisibilityInFeet = mTargetVisibilityInFeet;
            mFadeTimer.Stop();
            return;
        }

        if (mTargetVisibilityInFeet < mVisibilityInFeet)
        {
            // The value is clamped to the maximum before stepping down. Fading from 60,000 to
            // 15,840 feet takes 4,416 ticks, about 7.4 minutes.
            mVisibilityInFeet = Math.Min(mVisibilityInFeet.Value, MAX_VISIBILITY_IN_FEET);
            mVisibilityInFeet = Math.Max(mTargetVisibilityInFeet, mVisibilityInFeet.Value - CHANGE_STEP);
        }
        else
        {
            // When both values are at or above the maximum, the fade snaps to the target and
            // stops.
            if (mTargetVisibilityInFeet >= MAX_VISIBILITY_IN_FEET && mVisibilityInFeet >= MAX_VISIBILITY_IN_FEET)
            {
                mVisibilityInFeet = mTargetVisibilityInFeet;
                mFadeTimer.Stop();
                return;
            }

            mVisibilityInFeet = Math.Min(mTargetVisibilityInFeet, mVisibilityInFeet.Value + CHANGE_STEP);
        }

        // Math.Max and Math.Min make the value land exactly on the target, so this check ends the
        // fade.
        if (mVisibilityInFeet == mTargetVisibilityInFeet)
        {
            mFadeTimer.Stop();
        }
    }

    public override void Render()
    {
        var towerPos = (PointF)mDisplayContext.Engine.GeoPointToPoint(mDisplayContext.TowerLocation);
        int visibilityFeetInPixels;
        if (mDisplayContext.UnlimitedVisibility)
        {
            visibilityFeetInPixels = mDisplayContext.Engine.FeetToPixels(MAX_VISIBILITY_IN_FEET);
        }
        else
        {
            visibilityFeetInPixels = mDisplayContext.Engine.FeetToPixels(mVisibilityInFeet ?? mTargetVisibilityInFeet);
        }

        int fadeDepthInPixels;
        // A Range of 300 or less gives 300 px. A Range of 400 gives 300 - 150 * 0.5 = 225 px.
        // Above 500 it gives 150 px.
        if (DisplaySettings.Range <= FADE_DEPTH_MIN_RANGE)
        {
            fadeDepthInPixels = FADE_DEPTH_MIN_RANGE;
        }
        else if (DisplaySettings.Range <= FADE_DEPTH_MAX_RANGE)
        {
            var percent = (DisplaySettings.Range - FADE_DEPTH_MIN_RANGE) / (200d);
            fadeDepthInPixels = (int)(FADE_DEPTH_MIN_RANGE - ((FADE_DEPTH_MAX - FADE_DEPTH_MIN) * percent));
        }
        else
        {
            fadeDepthInPixels = FADE_DEPTH_MIN;
        }

        // The inner radius is the visibility radius minus the fade depth, floored at 0; for
        // example, 1000 px minus 225 gives 775 px.
        mDisplayContext.Engine.RenderVignette(towerPos, Math.Max(visibilityFeetInPixels - fadeDepthInPixels, 0),
            visibilityFeetInPixels, mZCoord, sColorCloud);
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
            mFadeTimer.Elapsed -= FadeTimer_Tick;
            mFadeTimer.Dispose();
        }

        base.Dispose(disposing);
    }
}
