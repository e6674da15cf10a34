/*
 * Enumerates four locations; Top is first, so it is the default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public enum DcbLocation
{
    Top,
    Bottom,
    Left,
    Right,
}
