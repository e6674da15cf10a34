/*
 * Draws NOT CONNECTED in the alert colour while the network client reports no connection. The text
 * is centred horizontally near the top of the non-DCB area, at the status depth, and uses the list
 * character size of the current preference set.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Render.Engine.Renderable.Text;
using Quamerio.Nas.Render.Engine.Utils;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

/// <summary>
/// Shows, above everything else at the top of the scope, that the client is not connected.
/// </summary>
public class DisplayElementStatus : IDisplayElement
{
    private const string NOT_CONNECTED = "NOT CONNECTED";

    private readonly double mZCoord = -StarsDisplay.Z_DEPTH_STATUS;
    private readonly StarsDisplayContext mDisplayContext;
    private readonly INetworkClient mNetworkClient;

    public DisplayElementStatus(StarsDisplayContext displayContext, INetworkClient networkClient)
    {
        mDisplayContext = displayContext;
        mNetworkClient = networkClient;
    }

    public void Render()
    {
        // While connected, nothing is drawn.
        if (mNetworkClient.IsConnected)
        {
            return;
        }

        int charSize = mDisplayContext.Settings.CurrentPrefSet.CharSizeLists;
        var size = mDisplayContext.Engine.MeasureText(NOT_CONNECTED, FontType.Stars, charSize);
        var area = mDisplayContext.NonDcbRenderArea;
        // Centring example: an area at x 0 with width 1000 and text 200 wide gives x 400. The text
        // sits 10 pixels below the area's top.
        var location = new Point(area.X + (area.Width - size.Width) / 2, area.Y + 10);
        mDisplayContext.Engine.RenderText(NOT_CONNECTED, StarsDisplay.ColorAlert, location, mZCoord, FontType.Stars, charSize);
    }
}
