/*
 * Reports whether a DCB location is Top or Bottom, meaning horizontal.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public static class DcbLocationExtensions
{
    public static bool IsHorizontal(this DcbLocation location)
    {
        return location is DcbLocation.Top or DcbLocation.Bottom;
    }
}
