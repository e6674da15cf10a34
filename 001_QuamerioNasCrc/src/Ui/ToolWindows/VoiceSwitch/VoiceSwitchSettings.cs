/*
 * Default layout settings for the voice switch tool window.
 */
using Quamerio.Nas.Crc.Ui.Windows;
using Quamerio.Nas.Crc.Ui.Windows.LayoutManager;
using Rect = Quamerio.Nas.Crc.Ui.Windows.LayoutManager.Rect;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;

public class VoiceSwitchSettings : ToolWindowSettings
{
    public override ToolWindowType Type => ToolWindowType.VoiceSwitch;

    /// <summary>
    /// By default the window is visible, shows its title bar and uses these fixed starting bounds.
    /// </summary>
    public override WindowSettings WindowSettings { get; } = new()
    {
        IsVisible = true,
        Bounds = new Rect(336, 350, 344, 150),
        ShowTitleBar = true
    };
}
