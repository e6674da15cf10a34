/*
 * Only Top and Bottom count as horizontal; every other position returns false.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Elements;

public static class DcbPositionExtensions
{
    public static bool IsHorizontal(this DcbPosition position)
    {
        return position is DcbPosition.Top or DcbPosition.Bottom;
    }
}
