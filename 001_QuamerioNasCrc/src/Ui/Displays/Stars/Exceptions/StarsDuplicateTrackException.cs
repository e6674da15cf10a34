/*
 * Error shown as DUP TRK, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsDuplicateTrackException(string message) : StarsException("DUP TRK", message);
