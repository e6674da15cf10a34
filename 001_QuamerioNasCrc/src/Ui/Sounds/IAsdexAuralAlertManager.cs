/*
 * Plays a list of AsdexAuralAlert items, stops them, and reports IsPlaying.
 */
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Sounds;

public interface IAsdexAuralAlertManager
{
    bool IsPlaying { get; }

    void Play(
        List<AsdexAuralAlert> alerts);

    void Stop();
}
