
namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// The <see cref="Data.Browser.Tabs.Browser.BrowserTab.TabLabel"/> of a tab was changed.
/// </summary>
public sealed class BrowserTabLabelChanged : IScopedEvent
{
    /// <summary>
    /// Private: no data is carried, so callers reuse Instance rather than constructing.
    /// </summary>
    private BrowserTabLabelChanged()
    {
    }

    /// <inheritdoc cref="BrowserTabLabelChanged"/>
    public static BrowserTabLabelChanged Instance { get; } = new();
}
