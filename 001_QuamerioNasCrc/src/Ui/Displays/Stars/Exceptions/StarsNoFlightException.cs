/*
 * Error shown as NO FLIGHT, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsNoFlightException(string message) : StarsException("NO FLIGHT", message);
