/*
 * Carries a button label's text, which handlers can read and replace through Text.
 */
using System;
using System.Timers;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Elements
{
    public class FormatButtonLabelEventArgs : EventArgs
    {
        public FormatButtonLabelEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
