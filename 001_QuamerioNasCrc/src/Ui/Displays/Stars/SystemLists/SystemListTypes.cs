/*
 * Combinable bit flags naming system lists.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.SystemLists;

[Flags]
public enum SystemListTypes
{
    None = 0,
    Tab = 1 << 0,
    Vfr = 1 << 1,
    LaCaMci = 1 << 2,
    CoastSuspend = 1 << 3,
    SignOn = 1 << 4,
    VideoMaps = 1 << 5,
    Crda = 1 << 6,
    Tower1 = 1 << 7,
    Tower2 = 1 << 8,
    Tower3 = 1 << 9,
    /// <summary>
    /// Seven lists, so the value is 1+2+4+8+16+64+128 = 223; VideoMaps, Tower2 and Tower3 are left
    /// out.
    /// </summary>
    Standard = Tab | Vfr | LaCaMci | CoastSuspend | SignOn | Crda | Tower1,
}
