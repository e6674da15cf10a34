/*
 * Three data block formats, from Limited through Partial to Full.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public enum DataBlockFormat
{
    Limited,
    Partial,
    Full
}
