namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// An event delivered to every registered handler.
/// </summary>
public interface IGlobalEvent
{
}
