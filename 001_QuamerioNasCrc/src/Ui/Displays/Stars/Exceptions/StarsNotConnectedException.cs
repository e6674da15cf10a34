/*
 * Takes no arguments; it shows NOT CONNECTED with a fixed network detail message.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Exceptions;

public class StarsNotConnectedException() : StarsException("NOT CONNECTED", message: "Not connected to the network.");
