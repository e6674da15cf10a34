/*
 * Draws weather precipitation for the display's radar facility as six levels of polygons. Levels
 * are paired into low, mid and high colours from the position's colour set, and each even level
 * adds a tiled stipple texture. Initialize loads a stipple image whose pixels are handed to every
 * polygon built later. A NexradDataUpdated event only sets a flag. The next Render clears the flag
 * and starts a background task that builds geometry for all six levels. That task publishes its
 * result under a lock, and a later Render swaps it into the polygon dictionary on the render
 * thread. A generation counter drops results from requests that have since been superseded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Stars.PrefSets;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Settings;
using Quamerio.Nas.Crc.Weather;
using Quamerio.Nas.Data.Facilities;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Models.Shaders;
using Quamerio.Nas.Render.Engine.Renderable;
using Quamerio.Nas.Render.Engine.Utils;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using Image = SixLabors.ImageSharp.Image;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public class DisplayElementNexrad : IDisplayElement, IDisposable
{
    private const float TILE_SCALE = 25f;

    private static readonly Color LOW_COLOR_TCW = Color.FromArgb(0x0D, 0x1B, 0x0E);
    private static readonly Color LOW_COLOR_TDW = Color.FromArgb(0x1D, 0x38, 0x2A);
    private static readonly Color LOW_COLOR_DOD = Color.FromArgb(0x0D, 0x1B, 0x0E);

    private static readonly Color MID_COLOR_TCW = Color.FromArgb(0x36, 0x25, 0x07);
    private static readonly Color MID_COLOR_TDW = Color.FromArgb(0x5E, 0x48, 0x1E);
    private static readonly Color MID_COLOR_DOD = Color.FromArgb(0x36, 0x25, 0x07);

    private static readonly Color HIGH_COLOR_TCW = Color.FromArgb(0x36, 0x18, 0x21);
    private static readonly Color HIGH_COLOR_TDW = Color.FromArgb(0x61, 0x30, 0x57);
    private static readonly Color HIGH_COLOR_DOD = Color.FromArgb(0x36, 0x18, 0x21);

    /// <summary>
    /// Fixes which levels are built and the order PrepareGeometry loops through them; every built
    /// buffer has one key per entry here.
    /// </summary>
    private static readonly PrecipitationLevel[] LEVELS =
    [
        PrecipitationLevel.StarsLevel1,
        PrecipitationLevel.StarsLevel2,
        PrecipitationLevel.StarsLevel3,
        PrecipitationLevel.StarsLevel4,
        PrecipitationLevel.StarsLevel5,
        PrecipitationLevel.StarsLevel6
    ];

    private readonly StarsDisplayContext mDisplayContext;
    private readonly INexradRepository mRepository;

    /// <summary>
    /// Holds only levels that currently have regions; these polygons are deconstructed when
    /// replaced, removed or disposed.
    /// </summary>
    private readonly Dictionary<PrecipitationLevel, Polygon> mPolygons = [];

    private readonly double mZCoord = -StarsDisplay.Z_DEPTH_NEXRAD;

    private DisplayEngine Engine => mDisplayContext.Engine;
    private PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;
    private StarsDisplaySettings DisplaySettings => mDisplayContext.Settings;

    private Size mImageSize;

    /// <summary>
    /// Filled by Initialize; it stays unset if loading fails, because the catch only logs.
    /// </summary>
    private byte[] mPixels;

    /// <summary>
    /// Starts true, so the first Render that shows any level requests a build.
    /// </summary>
    private bool mNeedsUpdate = true;
    private bool mIsDisposed;

    /// <summary>
    /// Each request takes the next number. A finished build publishes only if its number still
    /// matches, so when two builds overlap, the older one's result is discarded.
    /// </summary>
    private long mRequestedGeneration;
    private readonly object mPendingGeometryLock = new();
    /// <summary>
    /// Written by the background build and taken and cleared by ApplyPendingGeometry; null means
    /// there is nothing new to apply.
    /// </summary>
    private Dictionary<PrecipitationLevel, PolygonGeometry?>? mPendingGeometry;

    public DisplayElementNexrad(StarsDisplayContext displayContext, INexradRepository nexradRepository)
    {
        mDisplayContext = displayContext;
        mRepository = nexradRepository;

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    /// <summary>
    /// Loads wxstipple.png as 3-byte RGB pixels, so a 16x16 image yields 768 bytes. Errors are
    /// logged, and the returned task still completes normally.
    /// </summary>
    public Task Initialize()
    {
        try
        {
            var image = Image.Load<Rgb24>(Path.Combine(Io.PathProvider.ImagesFolderPath, "wxstipple.png"));
            mPixels = new byte[image.Width * image.Height * Unsafe.SizeOf<Rgb24>()];
            mImageSize.Height = image.Height;
            mImageSize.Width = image.Width;
            image.CopyPixelDataTo(mPixels);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error loading weather stipple Image");
        }

        return Task.CompletedTask;
    }

    [SuppressMessage("Roslyn", "IDE0060", Justification = "Replace with proper implementation when required.")]
    public void HandleEvent(NexradDataUpdated args) => mNeedsUpdate = true;

    private void RequestRefresh()
    {
        // The facility id is captured now, so the build uses the facility current at request time.
        var generation = ++mRequestedGeneration;
        var facilityId = mDisplayContext.RadarFacility.Id;
        Task.Run(() => PrepareGeometry(generation, facilityId));
    }

    private void PrepareGeometry(long generation, string facilityId)
    {
        Serilog.Log.Debug("Building Stars WX Data {0}", facilityId);
        var buffer = new Dictionary<PrecipitationLevel, PolygonGeometry?>();
        foreach (var level in LEVELS)
        {
            var data = mRepository.GetStarsPrecipitationRegionsByLevel(level, facilityId)
                .Select(r => r.Region)
                .ToList();

            // A level with no regions maps to null, which ApplyPendingGeometry treats as removing
            // that level's polygon.
            buffer[level] = data.Count != 0
                ? Engine.PrepareGeometry(data)
                : null;
        }
        Serilog.Log.Debug("Built Stars WX Data {0}", facilityId);

        // The generation check and the store happen under the same lock that ApplyPendingGeometry
        // uses to take the buffer.
        lock (mPendingGeometryLock)
        {
            if (generation != mRequestedGeneration)
                return;
            mPendingGeometry = buffer;
        }
    }

    private void ApplyPendingGeometry()
    {
        Dictionary<PrecipitationLevel, PolygonGeometry?>? buffer;
        // The buffer is taken and cleared inside the lock, so each published result is applied
        // exactly once.
        lock (mPendingGeometryLock)
        {
            buffer = mPendingGeometry;
            mPendingGeometry = null;
        }
        if (buffer == null)
            return;

        // The buffer always carries all six levels, so each old polygon is deconstructed and then
        // either rebuilt from new geometry or left absent.
        foreach (var (level, geometry) in buffer)
        {
            if (mPolygons.GetValueOrDefault(level) is { } oldPolygon)
                Engine.Deconstruct(oldPolygon);
            mPolygons.Remove(level);
            if (geometry != null)
                mPolygons[level] = Engine.ConstructPolygon(geometry, mZCoord, pixels: mPixels, imageSize: mImageSize);
        }
    }

    public void Render()
    {
        // With every level hidden, Render returns before the refresh check, so pending updates are
        // neither requested nor applied until a level is shown again.
        if (!DisplaySettings.ShowWx1 && !DisplaySettings.ShowWx2 && !DisplaySettings.ShowWx3 &&
            !DisplaySettings.ShowWx4 && !DisplaySettings.ShowWx5 && !DisplaySettings.ShowWx6)
            return;

        Color color1, color2, color3;

        // An unsupported colour set throws on every frame that reaches this point.
        color1 = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => LOW_COLOR_TCW,
            StarsColorSet.Tdw => LOW_COLOR_TDW,
            StarsColorSet.Dod => LOW_COLOR_DOD,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };
        color2 = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => MID_COLOR_TCW,
            StarsColorSet.Tdw => MID_COLOR_TDW,
            StarsColorSet.Dod => MID_COLOR_DOD,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };
        color3 = mDisplayContext.Position.StarsConfiguration.ColorSet switch
        {
            StarsColorSet.Tcw => HIGH_COLOR_TCW,
            StarsColorSet.Tdw => HIGH_COLOR_TDW,
            StarsColorSet.Dod => HIGH_COLOR_DOD,
            _ => throw new ApplicationException($"Unsupported STARS color set: {mDisplayContext.Position.StarsConfiguration.ColorSet}")
        };
        // The stipple contrast colour uses the BrightnessWxc setting, while fills use
        // BrightnessWx.
        var stippleColor = RenderUtils.ApplyColorBrightness(Color.White, CurrentPrefSet.BrightnessWxc);

        // The request comes before the apply step, so a freshly requested build usually appears on
        // a later frame rather than this one.
        if (mNeedsUpdate)
        {
            mNeedsUpdate = false;
            RequestRefresh();
        }
        ApplyPendingGeometry();

        // Odd levels draw a plain fill; the following even level reuses the same colour with the
        // tiled stipple shader at TILE_SCALE.
        if (DisplaySettings.ShowWx1 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel1) is { } p1)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color1, CurrentPrefSet.BrightnessWx);
            Engine.Render(p1, new PolygonRenderOptions(fillColor));
        }

        if (DisplaySettings.ShowWx2 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel2) is { } p2)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color1, CurrentPrefSet.BrightnessWx);
            Engine.Render(
                p2,
                new PolygonRenderOptions(
                    Color: fillColor,
                    Shader: Shader.TiledTextured,
                    ShaderUniforms: new Dictionary<ShaderUniform, object>
                    {
                        { ShaderUniform.Color, fillColor },
                        { ShaderUniform.TileScale, TILE_SCALE },
                        { ShaderUniform.ContrastColor, stippleColor }
                    }
                )
            );
        }
        if (DisplaySettings.ShowWx3 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel3) is { } p3)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color2, CurrentPrefSet.BrightnessWx);
            Engine.Render(p3, new PolygonRenderOptions(fillColor));
        }

        if (DisplaySettings.ShowWx4 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel4) is { } p4)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color2, CurrentPrefSet.BrightnessWx);
            Engine.Render(
                p4,
                new PolygonRenderOptions(
                    Color: fillColor,
                    Shader: Shader.TiledTextured,
                    ShaderUniforms: new Dictionary<ShaderUniform, object>
                    {
                        { ShaderUniform.Color, fillColor },
                        { ShaderUniform.TileScale, TILE_SCALE },
                        { ShaderUniform.ContrastColor, stippleColor }
                    }
                )
            );
        }
        if (DisplaySettings.ShowWx5 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel5) is { } p5)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color3, CurrentPrefSet.BrightnessWx);
            Engine.Render(p5, new PolygonRenderOptions(fillColor));
        }

        if (DisplaySettings.ShowWx6 && mPolygons.GetValueOrDefault(PrecipitationLevel.StarsLevel6) is { } p6)
        {
            Color fillColor = RenderUtils.ApplyColorBrightness(color3, CurrentPrefSet.BrightnessWx);
            Engine.Render(
                p6,
                new PolygonRenderOptions(
                    Color: fillColor,
                    Shader: Shader.TiledTextured,
                    ShaderUniforms: new Dictionary<ShaderUniform, object>
                    {
                        { ShaderUniform.Color, fillColor },
                        { ShaderUniform.TileScale, TILE_SCALE },
                        { ShaderUniform.ContrastColor, stippleColor }
                    }
                )
            );
        }

    }

    #region IDisposable implementation

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
            return;

        if (disposing)
        {
            EventBus.Unregister(this);
            // Only polygons still in the dictionary are deconstructed; the dictionary itself is
            // not cleared.
            foreach (var level in mPolygons.Keys)
                Engine.Deconstruct(mPolygons[level]);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this); // Tell the garbage collector this object doesn't need to be finalized
    }

    #endregion
}
