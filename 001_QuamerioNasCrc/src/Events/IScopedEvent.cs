namespace Quamerio.Nas.Crc.Events;

/// <summary>
/// An event delivered only to handlers registered with the scope it is published in (one display).
/// </summary>
public interface IScopedEvent
{
}
