using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.Displays;

/// <summary>
/// The saved settings of one display window: the displays it holds, which one is selected, where
/// the window stands and its bookmarks.
/// </summary>
public class DisplayWindowSettings
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public List<DisplaySettings> DisplaySettings { get; } = [];
    public string? SelectedDisplayId { get; set; }
    public WindowSettings WindowSettings { get; } = new() { IsVisible = true, ShowTitleBar = true };
    public bool ShowResizingBorder { get; set; } = true;
    public bool UseGlobalBookmarks { get; set; }
    public List<DisplayWindowBookmark> Bookmarks { get; } = [];
}
