/*
 * Enumerates seventeen message kinds, covering server, private, radio, broadcast and ATIS messages
 * as well as Echo and Note; Server is the default.
 */
namespace Quamerio.Nas.Crc.Ui.ToolWindows.MessagesArea;

public enum MessageType
{
    Server,
    IncomingPrivate,
    OutgoingPrivate,
    TextOverride,
    Atc,
    IncomingRadioPrimary,
    IncomingRadioSecondary,
    OutgoingRadio,
    Broadcast,
    VnasBroadcast,
    Wallop,
    Info,
    Error,
    AtisUpdate,
    LastTx,
    Echo,
    Note,
}
