/*
 * Wraps a clicked track, taking its location from the track; the server form carries only the
 * track ID and no location.
 */
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public record ClickedItemTrack(Track Track, bool IsMiddleClick) : IClickedItem
{
    public GeoPoint Location => Track.Location;

    public StarsClickedItem ToStarsClickedItem()
    {
        return new StarsClickedItem(Track.Id, null);
    }
};
