using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.FlightPlanEditor;

/// <summary>
/// The settings for the flight plan editor window.
/// </summary>
public class FlightPlanEditorSettings : ToolWindowSettings
{
    public override ToolWindowType Type => ToolWindowType.FlightPlanEditor;

    public override WindowSettings WindowSettings { get; } = new()
    {
        IsVisible = false,
        Bounds = new(300, 100, 700, 220),
        ShowTitleBar = true
    };
}
