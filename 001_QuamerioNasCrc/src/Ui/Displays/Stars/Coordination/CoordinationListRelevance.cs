/*
 * Whether a coordination list concerns the sender, the receiver, both or neither.
 */
namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public enum CoordinationListRelevance
{
    Sender,
    Receiver,
    Both,
    None
}
