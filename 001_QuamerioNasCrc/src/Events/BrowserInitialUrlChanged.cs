
namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// The initial URL of a <see cref="Data.Browser.Tabs.Browser.BrowserTab"/> was changed.
/// </summary>
public sealed class BrowserInitialUrlChanged : IScopedEvent
{
    /// <summary>
    /// Private so the shared Instance is the only one; it carries no data.
    /// </summary>
    private BrowserInitialUrlChanged()
    {
    }

    /// <inheritdoc cref="BrowserInitialUrlChanged"/>
    public static BrowserInitialUrlChanged Instance { get; } = new();
}
