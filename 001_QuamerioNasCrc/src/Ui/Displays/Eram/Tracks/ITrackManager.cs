/*
 * Lets callers set the velocity vector length; nothing else is declared.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Tracks;

public interface ITrackManager
{
    void SetVelocityVectorLength(int length);
}
