/*
 * Owns one sound player per SoundEvent value, loaded from the sounds folder, and plays either
 * one-shot sounds or a single looping audible alert. SoundOrSilenceAlert publishes an
 * AudibleAlertRequested carrying an empty list for listeners to fill. It then loops the first
 * requested alert in the order ConflictAlert, Mci, SpecialCode, or stops looping when none is
 * requested. While a loop is active, one-shot Play requests are dropped.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;

namespace Quamerio.Nas.Crc.Ui.Sounds;

public class SoundManager : ISoundManager
{
    private readonly Dictionary<SoundEvent, SoundPlayer> mSoundPlayers;

    public SoundEvent? CurrentAudibleAlert { get; private set; }

    public SoundManager()
    {
        mSoundPlayers = new();
        foreach (SoundEvent e in Enum.GetValues(typeof(SoundEvent)))
        {
            string fileName = Path.Combine(PathProvider.SoundsFolderPath, $"{e}.wav");
            mSoundPlayers.Add(e, new SoundPlayer(fileName));
        }
    }

    public void Play(SoundEvent soundEvent)
    {
        if (CurrentAudibleAlert.HasValue)
        {
            return;
        }

        mSoundPlayers[soundEvent].Play();
    }

    private void PlayLooping(SoundEvent soundEvent)
    {
        // A repeated request for the alert already looping returns here, so the loop is not
        // restarted from the beginning.
        if (soundEvent == CurrentAudibleAlert)
        {
            return;
        }

        try
        {
            // The previous loop is stopped and cleared before the new alert is recorded, so at
            // most one player loops at a time.
            StopLooping();
            CurrentAudibleAlert = soundEvent;
            mSoundPlayers[soundEvent].PlayLooping();
        }
        catch
        {
        }
    }

    private void StopLooping()
    {
        if (!CurrentAudibleAlert.HasValue)
        {
            return;
        }

        mSoundPlayers[CurrentAudibleAlert.Value].Stop();
        CurrentAudibleAlert = null;
    }

    public void SoundOrSilenceAlert()
    {
        List<SoundEvent> tmp = [];
        // The list is read right after Publish returns, so only entries added by then decide what
        // sounds.
        EventBus.Publish(this, new AudibleAlertRequested(tmp));

        if (tmp.Contains(SoundEvent.ConflictAlert))
        {
            PlayLooping(SoundEvent.ConflictAlert);
        }
        else if (tmp.Contains(SoundEvent.Mci))
        {
            PlayLooping(SoundEvent.Mci);
        }
        else if (tmp.Contains(SoundEvent.SpecialCode))
        {
            PlayLooping(SoundEvent.SpecialCode);
        }
        else
        {
            StopLooping();
        }
    }
}
