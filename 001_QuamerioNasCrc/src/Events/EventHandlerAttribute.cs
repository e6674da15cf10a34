namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// Marks a HandleEvent method; the event bus finds handlers by name, so this only documents them.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class EventHandlerAttribute : Attribute;
