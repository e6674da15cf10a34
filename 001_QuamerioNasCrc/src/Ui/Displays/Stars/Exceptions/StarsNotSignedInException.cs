/*
 * Takes no arguments; it shows NOT SIGNED IN with a fixed detail message.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsNotSignedInException() : StarsException("NOT SIGNED IN", "Display is not signed in.");
