/*
 * Error shown as ILL POS, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalPositionException(string message) : StarsException("ILL POS", message);
