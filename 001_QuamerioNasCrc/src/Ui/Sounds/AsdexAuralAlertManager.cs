/*
 * Plays ASDEX aural alerts one after another from a first-in, first-out queue, using one sound
 * player per alert value, each loaded from the "asdex" subfolder of the sounds folder. The head of
 * the queue is the alert now sounding. Play appends alerts and starts playback only when the queue
 * was empty, and each MediaEnded callback detaches itself, drops the head and starts the next
 * alert. Stop empties the queue and halts every player. Volume changes arrive through the event
 * bus, which the instance joins in its display context's scope and leaves on Dispose.
 */
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Messaging.Entities;

namespace Quamerio.Nas.Crc.Ui.Sounds;

public class AsdexAuralAlertManager : IAsdexAuralAlertManager, IDisposable
{
    private bool mIsDisposed;
    private readonly AsdexDisplayContext mDisplayContext;
    private readonly Dictionary<AsdexAuralAlert, SoundPlayer> mMediaPlayers;
    private readonly List<AsdexAuralAlert> mQueue = [];

    /// <summary>
    /// Derived purely from the queue head, so IsPlaying means "alerts are queued" rather than
    /// reflecting the player's own state.
    /// </summary>
    private SoundPlayer? CurrentPlayer => mQueue.Count == 0 ? null : mMediaPlayers[mQueue.First()];
    public bool IsPlaying => CurrentPlayer != null;

    public AsdexAuralAlertManager(AsdexDisplayContext displayContext)
    {
        mDisplayContext = displayContext;
        mMediaPlayers = new();

        foreach (AsdexAuralAlert e in Enum.GetValues(typeof(AsdexAuralAlert)))
        {
            string fileName = Path.Combine(PathProvider.SoundsFolderPath, "asdex", $"{e}.wav");
            mMediaPlayers.Add(e, new(fileName));
        }

        EventBus.Register(this, mDisplayContext.EventScope);
    }

    public void HandleEvent(AsdexAlertVolumeChanged e)
    {
        // Scales by 99, so a volume of 99 becomes 1.0 and 50 becomes about 0.505, applied to every
        // player alike.
        mMediaPlayers.Values.ToList().ForEach(m => m.SetVolume((float)(e.NewVolume / 99.0)));
    }

    public void Stop()
    {
        // The player that is cut off never ends, so its handler is detached here.
        if (CurrentPlayer != null)
        {
            CurrentPlayer.MediaEnded -= OnMediaEnded;
        }

        mQueue.Clear();
        mMediaPlayers.Values.ToList().ForEach(m => m.Stop());
    }

    public void Play(List<AsdexAuralAlert> alerts)
    {
        // Read before enqueueing, because once a non-empty list is added IsPlaying would always be
        // true and nothing would ever start. An empty list on an empty queue starts nothing.
        var wasPlaying = IsPlaying;
        foreach (AsdexAuralAlert alert in alerts)
        {
            mQueue.Add(alert);
        }

        // Alerts added while one plays wait their turn in the queue.
        if (!wasPlaying)
        {
            PlayNext();
        }
    }

    private void PlayNext()
    {
        if (CurrentPlayer != null)
        {
            // The handler is attached only for the duration of one playback and removed in
            // OnMediaEnded, so a repeated alert never gets two subscriptions.
            CurrentPlayer.MediaEnded += OnMediaEnded;
            CurrentPlayer.Play();
        }
    }

    private void OnMediaEnded(object? sender, EventArgs e)
    {
        // Detaching must happen before RemoveAt, since CurrentPlayer reads the head and would
        // otherwise point at the next alert's player.
        if (CurrentPlayer != null)
        {
            CurrentPlayer.MediaEnded -= OnMediaEnded;
        }

        if (mQueue.Count > 0)
        {
            mQueue.RemoveAt(0);
        }

        if (mQueue.Any())
        {
            PlayNext();
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (mIsDisposed)
        {
            return;
        }

        if (disposing)
        {
            EventBus.Unregister(this);
        }

        mIsDisposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
