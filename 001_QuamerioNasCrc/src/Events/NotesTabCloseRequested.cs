/*
 * Declares a payload-free event whose single Instance is its only object.
 */
namespace Quamerio.Nas.Crc.Events;

public sealed class NotesTabCloseRequested : IGlobalEvent
{
    private NotesTabCloseRequested()
    { }

    public static NotesTabCloseRequested Instance { get; } = new();
}
