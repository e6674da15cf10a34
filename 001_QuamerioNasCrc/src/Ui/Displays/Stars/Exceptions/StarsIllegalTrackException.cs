/*
 * Error shown as ILL TRK, with a detail message given by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalTrackException(string message) : StarsException("ILL TRK", message);
