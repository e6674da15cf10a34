/*
 * Wraps a clicked ghost track as an IClickedItem that reports the ghost's location but throws
 * instead of converting to a server-side clicked item.
 */
using System;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Crda;
using Quamerio.Nas.Messaging.Commands;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars.Input;

public record ClickedItemGhostTrack(GhostTrack GhostTrack) : IClickedItem
{
    public GeoPoint Location => GhostTrack.Location;

    public StarsClickedItem ToStarsClickedItem()
    {
        throw new ApplicationException("Cannot send ghost tracks to the server.");
    }
};
