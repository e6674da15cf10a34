namespace Quamerio.Nas.Crc.Ui.Displays.Asdex.Elements;

/// <summary>
/// Classifies bar positions by orientation.
/// </summary>
public static class DcbPositionExtensions
{
    /// <summary>
    /// True for Top and Bottom; Left and Right stand vertical.
    /// </summary>
    public static bool IsHorizontal(this DcbPosition position)
    {
        return position is DcbPosition.Top or DcbPosition.Bottom;
    }
}
