using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// One earlier position of a STARS track, drawn as a history dot.
/// </summary>
[MessagePackObject]
public record StarsTrackHistoryEntryDto([property: Key(0)] GeoPoint Location);
