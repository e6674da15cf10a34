/*
 * Cursor overrides that can be requested, with None as the zero default.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Input.Commands;

public enum CursorTypeOverride
{
    None,
    Hidden,
    Move,
    Scope,
}
