/*
 * Stores the controller list tool window's settings: compact view starts off, and the window
 * starts visible with a title bar.
 */
using System;
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

/// <summary>
/// The settings for the controller list window.
/// </summary>
public class ControllerListSettings : ToolWindowSettings
{
    /// <summary>
    /// Fixed for every instance, since the property has no setter.
    /// </summary>
    public override ToolWindowType Type => ToolWindowType.ControllerList;

    public bool CompactView { get; set; } = false;

    public override WindowSettings WindowSettings { get; } = new()
    {
        IsVisible = true,
        Bounds = new(40, 350, 238, 400),
        ShowTitleBar = true
    };
}
