/*
 * Seven cursor shapes for the SaabSaid display; Scope is value 0.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid;

public enum CursorType
{
    Scope,
    Dcb,
    Captured,
    Select,
    Move,
    UpDown,
    LeftRight
}
