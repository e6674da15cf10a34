/*
 * Wraps a clicked map position; converting it gives a StarsClickedItem with no track ID, only the
 * location.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public record ClickedItemLocation(GeoPoint Location) : IClickedItem
{
    public StarsClickedItem ToStarsClickedItem()
    {
        return new StarsClickedItem(null, Location);
    }
};
