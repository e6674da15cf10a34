/*
 * Bit flags for the Main line and nine numbered GI text lines.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

[Flags]
public enum GiTextLines
{
    None = 0,
    Main = 1 << 0,
    Line1 = 1 << 1,
    Line2 = 1 << 2,
    Line3 = 1 << 3,
    Line4 = 1 << 4,
    Line5 = 1 << 5,
    Line6 = 1 << 6,
    Line7 = 1 << 7,
    Line8 = 1 << 8,
    Line9 = 1 << 9,
    /// <summary>
    /// Equals 1023, which sets bits 0 to 9.
    /// </summary>
    All = ~(~0 << 10)
}
