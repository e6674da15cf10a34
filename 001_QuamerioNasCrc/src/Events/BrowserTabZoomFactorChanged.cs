
namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// The <see cref="Data.Browser.Tabs.Browser.BrowserTab.ZoomFactor"/> of a tab was changed.
/// </summary>
public sealed class BrowserTabZoomFactorChanged : IScopedEvent
{
    /// <summary>
    /// Private constructor keeps Instance the sole object, since nothing per change is stored.
    /// </summary>
    private BrowserTabZoomFactorChanged()
    {
    }

    /// <inheritdoc cref="BrowserTabZoomFactorChanged"/>
    public static BrowserTabZoomFactorChanged Instance { get; } = new();
}
