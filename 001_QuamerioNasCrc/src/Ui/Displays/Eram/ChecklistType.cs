/*
 * Lists checklist kinds; None is first, so it is the zero default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

public enum ChecklistType
{
    None,
    Emergency,
    PositionRelief,
}
