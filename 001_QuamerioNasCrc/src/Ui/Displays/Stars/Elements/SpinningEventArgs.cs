/*
 * Carries a fixed CurrentValue and a NewValue that handlers can set.
 */
using System;
using System.Timers;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements
{
    public class SpinningEventArgs : EventArgs
    {
        public double CurrentValue { get; init; }

        public double NewValue { get; set; }
    }
}
