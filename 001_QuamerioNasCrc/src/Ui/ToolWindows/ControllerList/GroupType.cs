/*
 * Enumerates four controller list groups; Normal is first, so it is the default.
 */
namespace Quamerio.Nas.Crc.Ui.ToolWindows.ControllerList;

public enum GroupType
{
    Normal,
    Other,
    Atis,
    Observers,
}
