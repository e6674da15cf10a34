/*
 * Enumerates four tool window kinds; ControllerList is first, so it is the default.
 */
namespace Quamerio.Nas.Crc.Ui.ToolWindows;

public enum ToolWindowType
{
    ControllerList,
    FlightPlanEditor,
    MessagesArea,
    VoiceSwitch,
}
