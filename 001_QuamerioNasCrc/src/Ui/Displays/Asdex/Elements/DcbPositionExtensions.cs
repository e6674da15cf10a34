namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// Classifies bar positions by orientation.
/// </summary>
public static class DcbPositionExtensions
{
    /// <summary>
    /// True for Left and Bottom; every other position is treated as not horizontal.
    /// </summary>
    public static bool IsHorizontal(this DcbPosition position)
    {
        return position is DcbPosition.Left or DcbPosition.Bottom;
    }
}
