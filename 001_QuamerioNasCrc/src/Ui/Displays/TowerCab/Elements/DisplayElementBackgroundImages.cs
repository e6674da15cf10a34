/*
 * Moves two background images through a load cycle shared between the render pass and a background
 * task. Render polls the downloader, and once the download status is final, a pool task decodes
 * the stored file into raw RGB bytes. The next render pass builds engine imagery from those bytes
 * and draws that imagery from then on. BackgroundImage carries the state between these steps, and
 * the high resolution image is drawn only when settings also enable it.
 */
using System.Drawing;
using Serilog;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine.Renderable;

namespace Quamerio.Nas.Crc.Ui.Displays.TowerCab.Elements;

/// <summary>
/// Aerial images under the airport: a wide low resolution one and a close high resolution one,
/// each a square centred on the tower.
/// </summary>
public class DisplayElementBackgroundImages : BaseDisplayElement, IDisplayElement
{
    private const double LOW_RES_HALF_SIZE_NM = 8;
    private const double HIGH_RES_HALF_SIZE_NM = 2;
    private const double Z_LOW_RES = -6;
    private const double Z_HIGH_RES = -5;

    private readonly IBackgroundImageDownloader mDownloader;
    private readonly BackgroundImage mLowRes;
    private readonly BackgroundImage mHighRes;

    public DisplayElementBackgroundImages(TowerCabDisplayContext displayContext, IBackgroundImageDownloader downloader)
        : base(displayContext)
    {
        mDownloader = downloader;
        // The low resolution square spans 16 NM at Z -6, and the high resolution one spans 4 NM at
        // Z -5.
        mLowRes = new BackgroundImage(false, LOW_RES_HALF_SIZE_NM, Z_LOW_RES);
        mHighRes = new BackgroundImage(true, HIGH_RES_HALF_SIZE_NM, Z_HIGH_RES);
    }

    public TextureLoadStatus LowResStatus => mLowRes.Status;
    public TextureLoadStatus HighResStatus => mHighRes.Status;

    public override void Render()
    {
        if (!DisplaySettings.ShowBackgroundImage)
        {
            return;
        }

        Render(mLowRes);
        if (DisplaySettings.ShowHighResBackgroundImage)
        {
            Render(mHighRes);
        }
    }

    private void Render(BackgroundImage image)
    {
        switch (image.Status)
        {
            case TextureLoadStatus.Disabled:
                // GetStatus starts the download on its first call, so this branch polls on each
                // frame until IsFinal reports true.
                var downloadStatus = mDownloader.GetStatus(mDisplayContext.Facility.Id, image.HighRes);
                if (downloadStatus.IsFinal())
                {
                    // Status becomes Loading before the task starts, so later frames skip this
                    // case and only one decode runs per image.
                    image.Status = TextureLoadStatus.Loading;
                    _ = Task.Run(() => Decode(image, downloadStatus));
                }
                break;
            case TextureLoadStatus.Available:
                // The texture is made here because only the render pass has the GL context.
                var half = GeoCalc.NauticalMilesToDegrees(image.HalfSizeNm);
                // The east-west half-extent is the degree half-size divided by the tower's
                // longitude scaling factor, while the north-south extent uses the half-size as it
                // is.
                var lonHalf = half / mDisplayContext.TowerLocation.LongitudeScalingFactor();
                var center = mDisplayContext.TowerLocation;
                image.Imagery = mDisplayContext.Engine.ConstructWorldImagery(
                    new System.Drawing.PointF((float)(center.Lon - lonHalf), (float)(center.Lat - half)),
                    new System.Drawing.PointF((float)(center.Lon + lonHalf), (float)(center.Lat + half)),
                    image.Size, image.Pixels!, image.ZIndex, image.HighRes);
                // The decoded array is dropped once the imagery exists; later frames draw only the
                // engine imagery.
                image.Pixels = null;
                image.Status = TextureLoadStatus.Loaded;
                // Falls through so the new imagery is drawn in the same frame it is built.
                goto case TextureLoadStatus.Loaded;
            case TextureLoadStatus.Loaded:
                mDisplayContext.Engine.Render(image.Imagery!,
                    new WorldImageryRenderOptions(DisplaySettings.BackgroundImageBrightness / 100f));
                break;
        }
    }

    private void Decode(BackgroundImage image, ImageDownloadStatus downloadStatus)
    {
        var path = BackgroundImageDownloader.GetImagePath(mDisplayContext.Artcc.Id, mDisplayContext.Facility.Id, image.HighRes);
        // With no stored file, the download status decides between NotFound and Failed.
        if (!File.Exists(path))
        {
            image.Status = downloadStatus == ImageDownloadStatus.NotFound ? TextureLoadStatus.NotFound : TextureLoadStatus.Failed;
            return;
        }

        try
        {
            using var bitmap = SixLabors.ImageSharp.Image.Load<Rgb24>(path);
            // The engine takes rows bottom first.
            bitmap.Mutate(x => x.Flip(FlipMode.Vertical));
            // Rgb24 uses three bytes per pixel, so a 2048 by 2048 image gives 12,582,912 bytes.
            var pixels = new byte[bitmap.Width * bitmap.Height * 3];
            bitmap.CopyPixelDataTo(pixels);
            image.Size = new System.Drawing.Size(bitmap.Width, bitmap.Height);
            // Size and Pixels are written before the volatile Status becomes Available. The render
            // pass, which reads Status first, therefore sees both filled in.
            image.Pixels = pixels;
            image.Status = TextureLoadStatus.Available;
        }
        catch (Exception e)
        {
            Log.Error(e, "Error loading tower cab image {Path}", path);
            // Render has no case for Failed, so an image that failed to decode is not tried again.
            image.Status = TextureLoadStatus.Failed;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            foreach (var image in new[] { mLowRes, mHighRes })
            {
                // Imagery exists only for images that reached Loaded; the others have nothing to
                // release.
                if (image.Imagery != null)
                {
                    mDisplayContext.Engine.Deconstruct(image.Imagery);
                }
            }
        }

        base.Dispose(disposing);
    }

    private sealed class BackgroundImage(bool highRes, double halfSizeNm, double zIndex)
    {
        public bool HighRes { get; } = highRes;
        public double HalfSizeNm { get; } = halfSizeNm;
        public double ZIndex { get; } = zIndex;
        /// <summary>
        /// Volatile because Decode writes it on a pool thread while Render reads it on the render
        /// pass.
        /// </summary>
        public volatile TextureLoadStatus Status;
        public System.Drawing.Size Size;
        public byte[]? Pixels;
        public WorldImagery? Imagery;
    }
}
