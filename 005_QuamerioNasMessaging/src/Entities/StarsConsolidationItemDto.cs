using MessagePack;
using Quamerio.Nas.Common;

namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Represents a consolidation item in a STARS system.
/// </summary>
/// <param name="Tcp">The TCP of the consolidation item.</param>
/// <param name="Owner">The owner of the consolidation item.</param>
/// <param name="Children">The list of child consolidation items.</param>
/// <param name="BasicConsolidation">Indicates whether the consolidation item is a basic consolidation.</param>
/// <param name="DefaultConsolidation">The default consolidation list for the consolidation item.</param>
[MessagePackObject]
public record StarsConsolidationItemDto([property: Key(0)] Tcp Tcp, [property: Key(1)] Tcp Owner,
    [property: Key(2)] List<Tcp> Children, [property: Key(3)] bool BasicConsolidation,
    [property: Key(4)] List<Tcp> DefaultConsolidation) : IEntity;
