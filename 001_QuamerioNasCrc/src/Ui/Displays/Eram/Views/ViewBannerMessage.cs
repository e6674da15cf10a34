/*
 * Draws a fixed warning text, centred horizontally below the toolbar, on every render pass while
 * the network client reports it is not connected; once connected, Render draws nothing.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Styles;
using Quamerio.Nas.Render.Engine.Renderable.Text;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views;

/// <summary>
/// A banner across the top centre of the display, shown while no radar data can arrive because
/// the client is not connected.
/// </summary>
public class ViewBannerMessage : ViewBase
{
    private const string MESSAGE = "NOT RECEIVING RADAR DATA";
    private const int TOP_OFFSET = 40;

    private readonly INetworkClient mNetworkClient;

    public ViewBannerMessage(EramDisplayContext displayContext, IStyleManager styleManager, INetworkClient networkClient)
        : base(displayContext, styleManager)
    {
        mNetworkClient = networkClient;
    }

    public override void Render()
    {
        // Checked on every frame, so the banner follows the connection state without any event.
        if (mNetworkClient.IsConnected)
            return;

        var style = mStyles.NotReceivingRadarMessage;
        var size = Engine.MeasureText(MESSAGE, FontType.EramText, style.FontSize);
        // Centring uses the measured text width: a 1000-pixel engine and 300-pixel text put the
        // left edge at 350, and TOP_OFFSET keeps the banner 40 pixels below the toolbar.
        var location = new Point((Engine.Size.Width - size.Width) / 2, mDisplayContext.ToolbarHeight + TOP_OFFSET);
        // The z-index comes from the banner's display precedence under the current settings.
        Engine.RenderText(MESSAGE, style.ForegroundColor, location,
            DisplayPrecedenceManager.DisplayPrecedence.BannerMessage.GetZIndex(DisplaySettings), FontType.EramText, style.FontSize);
    }
}
