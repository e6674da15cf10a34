/*
 * Error shown as ILL VALUE, carrying the detail message passed by the caller.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsIllegalValueException(string message) : StarsException("ILL VALUE", message);
