/*
 * Error shown as NO TRK, with a detail message given by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsNoTrackException(string message) : StarsException("NO TRK", message);
