/*
 * Controls coordination lists by id: an existence check and setters for visibility, position and
 * size; title visibility takes no list id.
 */
using System.Drawing;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Coordination;

public interface ICoordinationListManager : IDisplayElement
{
    bool CoordinationListExists(string listId);
    void SetListVisible(string listId, bool? visible);
    void SetListPosition(string listId, Point location);
    void SetListTitleVisible(bool? visible);
    void SetListSize(string listId, int listSize);
}
