/*
 * Cursor kinds the Asdex display distinguishes, including move and directional variants.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex;

public enum CursorType
{
    Scope,
    Dcb,
    Captured,
    Select,
    Move,
    UpDown,
    LeftRight,
}
