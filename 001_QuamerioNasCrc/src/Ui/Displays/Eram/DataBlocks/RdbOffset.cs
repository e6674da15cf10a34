/*
 * Seven members, D45 through D315 in steps of 45; D45 is zero.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Eram.DataBlocks;

public enum RdbOffset
{
    D45,
    D90,
    D135,
    D180,
    D225,
    D270,
    D315,
}
