namespace Quamerio.Nas.Crc.Ui.Displays.Eram;

/// <summary>
/// Describes the different cursor types in the ERAM.
/// </summary>
public enum CursorType
{
    /// <summary>
    /// The normal ERAM cursor.
    /// </summary>
    None,
    /// <summary>
    /// Cursor variants besides the normal one. Three of them signal rejected input.
    /// </summary>
    Scope,
    Deletion,
    InvalidSelect,
    InvalidEnter,
    InvalidSelection,
}
