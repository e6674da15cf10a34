/*
 * Defines a MessagePack record that carries nine optional clearance text fields.
 */
namespace Quamerio.Nas.Messaging.Entities;

/// <summary>
/// Every field is nullable, and keys 0–8 fix the wire order.
/// </summary>
[MessagePackObject]
public record ClearanceDto(
    [property: Key(0)] string? Expect,
    [property: Key(1)] string? Sid,
    [property: Key(2)] string? Transition,
    [property: Key(3)] string? Climbout,
    [property: Key(4)] string? Climbvia,
    [property: Key(5)] string? InitialAlt,
    [property: Key(6)] string? ContactInfo,
    [property: Key(7)] string? LocalInfo,
    [property: Key(8)] string? DepFreq);
