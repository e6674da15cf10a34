/*
 * Enumerates nine menus; Main is first, so it is the default value.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements;

public enum DcbMenu
{
    Main,
    Aux,
    Maps,
    Brite,
    CharSize,
    Pref,
    SsaFilter,
    GiTextFilter,
    Atpa,
}
