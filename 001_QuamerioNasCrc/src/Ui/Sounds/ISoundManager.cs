/*
 * Plays SoundEvent values; the current audible alert is nullable.
 */
namespace Quamerio.Nas.Crc.Ui.Sounds;

public interface ISoundManager
{
    SoundEvent? CurrentAudibleAlert { get; }

    void Play(
        SoundEvent soundEvent);

    void SoundOrSilenceAlert();
}
