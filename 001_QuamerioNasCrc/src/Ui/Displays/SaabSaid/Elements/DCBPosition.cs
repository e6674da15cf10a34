/*
 * The four sides a DCB position can name; Top is default 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public enum DcbPosition
{
    Top,
    Bottom,
    Left,
    Right
}
