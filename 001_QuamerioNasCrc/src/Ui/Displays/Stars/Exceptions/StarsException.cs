/*
 * Base display error that pairs a short DisplayMessage, empty unless given, with the exception's
 * ordinary detail message.
 */
using System;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsException : Exception
{
    public string DisplayMessage { get; set; } = "";

    public StarsException(string message) : base(message)
    {

    }

    public StarsException(string displayMessage, string message) : base(message)
    {
        DisplayMessage = displayMessage;
    }
}
