/*
 * Abstract contract pairing a tool window's type with its window settings.
 */
using Quamerio.Nas.Crc.Ui.Windows;

namespace Quamerio.Nas.Crc.Ui.ToolWindows;

public abstract class ToolWindowSettings
{
    public abstract ToolWindowType Type { get; }
    public abstract WindowSettings WindowSettings { get; }
}
