/*
 * Four combinable bits, from Vri = 1 to DelayFormat = 8; None is zero.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Settings;

[Flags]
public enum DbFieldOverrides
{
    None = 0,
    Vri = 1 << 0,
    Code = 1 << 1,
    Speed = 1 << 2,
    DelayFormat = 1 << 3,
}
