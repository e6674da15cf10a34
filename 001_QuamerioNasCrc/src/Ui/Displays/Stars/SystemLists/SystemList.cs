using System.Drawing;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

/// <summary>
/// Base class for system lists.
/// </summary>
public abstract class SystemList
{
    /// <summary>
    /// Line spacing passed to TextBlock for each list line.
    /// </summary>
    private const int LINE_SPACING = 8;
    
    protected string mTitle;
    protected List<string> mLines;
    protected readonly double mZCoord;
    protected int mBrightness;

    protected readonly StarsDisplayContext mDisplayContext;

    /// <summary>
    /// Create a new instance of <see cref="SystemList"/>.
    /// </summary>
    protected SystemList(StarsDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        mTitle = "";
        mLines = new List<string>();
        // Fixed depth shared by every list, passed to the engine with each text render.
        mZCoord = -StarsDisplay.Z_DEPTH_LISTS;
        mBrightness = 100;
    }

    protected PrefSets.PrefSet CurrentPrefSet => mDisplayContext.Settings.CurrentPrefSet;

    /// <summary>
    /// Render the title and lines.
    /// </summary>
    /// <param name="anchoredLocation">The <see cref="AnchoredDisplayElementHelper"/> location to render</param>
    protected void Render(Point anchoredLocation)
    {
        // don't render if dimmed off
        if (mBrightness <= 0) {
            // Skips measuring and drawing entirely, so a list at zero brightness takes no screen
            // space.
            return;
        }

        var listBlock = new TextBlock(LINE_SPACING);

        // An empty title adds no line, so the first item moves up to the title's place.
        if (!string.IsNullOrEmpty(mTitle)) {
            listBlock.AddLine(mTitle,
                RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListTitle, mBrightness));
        }

        var colorText = RenderUtils.ApplyColorBrightness(StarsDisplay.ColorListText, mBrightness);
        listBlock.AddLines(mLines, colorText);

        var textSize = mDisplayContext.Engine.MeasureText(listBlock, FontType.Stars, CurrentPrefSet.CharSizeLists);
        // The anchored location is resolved against the measured size, so measuring must come
        // after all lines are added.
        var calculatedLocation = AnchoredDisplayElementHelper.GetRenderLocation(anchoredLocation, textSize, mDisplayContext);
        
        mDisplayContext.Engine.RenderText(listBlock, calculatedLocation, mZCoord, FontType.Stars, CurrentPrefSet.CharSizeLists);
    }

    /// <summary>
    /// Get the inhibit indicator (*) if target is inhibited
    /// </summary>
    protected string GetInhibitedIndicator(Tracks.Track track)
    {
        return mDisplayContext.GetInhibitedIndicator(track);
    }
}
