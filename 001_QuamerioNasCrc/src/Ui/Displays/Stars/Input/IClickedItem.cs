/*
 * Exposes a clicked item's GeoPoint and converts it into a StarsClickedItem.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public interface IClickedItem
{
    GeoPoint Location { get; }

    StarsClickedItem ToStarsClickedItem();
}
