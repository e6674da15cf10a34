/*
 * Creates a ToolWindow from its ToolWindowSettings and a Profile.
 */
using Quamerio.Nas.Crc.Profiles;

namespace Quamerio.Nas.Crc.Ui.ToolWindows;

public interface IToolWindowFactory
{
    ToolWindow CreateToolWindow(
        ToolWindowSettings settings,
        Profile profile);
}
