/*
 * Shows FORMAT; the parameterless constructor uses the detail message "Invalid parameters."
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsFormatException : StarsException
{
    public StarsFormatException(string message) : base("FORMAT", message) { }

    public StarsFormatException() : this("Invalid parameters.") { }
}
