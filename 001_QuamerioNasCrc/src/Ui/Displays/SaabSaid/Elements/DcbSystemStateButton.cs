/*
 * Shows the network connection state as one colored line: OFFLINE in red, ONLINE in lime and
 * STARTUP in the normal text color. The text is set in the constructor and again on each
 * ConnectionStateChanged event delivered through EventBus, and Dispose removes that registration.
 * The stored color goes to the base RenderText as an override, so it outranks the active
 * highlight.
 */
using System.Drawing;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public class DcbSystemStateButton : DcbButton
{
    private static readonly Color sColorOnline = Color.Lime;
    private static readonly Color sColorOffline = Color.Red;

    private readonly INetworkClient mNetworkClient;
    private Color? mTextColorOverride;

    public DcbSystemStateButton(
        INetworkClient networkClient,
        SaabSaidDisplayContext displayContext,
        SaabSaidWindow window)
        : base(DcbFunction.SystemState, [], displayContext, window)
    {
        mNetworkClient = networkClient;
        UpdateText();
        EventBus.Register(this);
    }

    [EventHandler]
    public void HandleEvent(ConnectionStateChanged evt) => UpdateText();

    protected override void RenderText(double z, int fontSize, int brightness, Color? colorOverride = null)
    {
        base.RenderText(z, fontSize, brightness, mTextColorOverride);
    }

    /// <summary>
    /// Checks run in order, so a client reporting disconnected or disconnecting shows OFFLINE
    /// first; if no flag matches, Lines stays empty, nothing is drawn and the previous color
    /// override is kept.
    /// </summary>
    private void UpdateText()
    {
        Lines.Clear();
        if (mNetworkClient.IsDisconnected || mNetworkClient.IsDisconnecting)
        {
            Lines.Add("OFFLINE");
            mTextColorOverride = sColorOffline;
        }
        else if (mNetworkClient.IsConnected)
        {
            Lines.Add("ONLINE");
            mTextColorOverride = sColorOnline;
        }
        else if (mNetworkClient.IsConnecting)
        {
            Lines.Add("STARTUP");
            mTextColorOverride = null;
        }
    }

    /// <summary>
    /// Unregisters only when disposing is true, then lets the base set its flag.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            EventBus.Unregister(this);
        }

        base.Dispose(disposing);
    }
}
