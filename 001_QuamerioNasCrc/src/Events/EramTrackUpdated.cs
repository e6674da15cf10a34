/*
 * A scoped event carrying the ERAM track whose state was updated.
 */
using Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

namespace Quamerio.Nas.Crc.Events;

public record EramTrackUpdated(Track Track) : IScopedEvent;
