/*
 * Saved settings for the messages area tool window: its type, a visible default window with title
 * bar and fixed bounds, and an initially empty notes list.
 */
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Ui.Windows.LayoutManager;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public class MessagesAreaSettings : ToolWindowSettings
{
    public override ToolWindowType Type => ToolWindowType.MessagesArea;

    public override WindowSettings WindowSettings { get; } =
        new()
        {
            IsVisible = true,
            Bounds = new Rect(40, 65, 642, 256),
            ShowTitleBar = true,
        };

    public List<string> Notes { get; set; } = [];
}
