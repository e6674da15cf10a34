/*
 * Returns the StarsCoordinationListDto held for a given list id.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public interface ICoordinationListRepository
{
    StarsCoordinationListDto List(string listId);
}
