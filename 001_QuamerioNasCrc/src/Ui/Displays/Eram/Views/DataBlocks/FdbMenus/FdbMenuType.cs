/*
 * Kinds of FDB menu: altitude, speed, heading or free-form text.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.DataBlocks.FdbMenus;

public enum FdbMenuType
{
    Altitude,
    Speed,
    Heading,
    FreeFormText
}
