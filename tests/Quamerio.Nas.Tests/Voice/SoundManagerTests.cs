/*
 * Tests SoundManager against its real players: a private helper reaches the manager's player for a
 * sound and turns its MediaEnded event into a task, and the test class answers
 * AudibleAlertRequested from a list it controls. SoundOrSilenceAlert collects that list through
 * the EventBus, so the class must be registered before the looping-alert test calls it.
 */
using System.Reflection;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Tests.Voice;

[Collection("App")]
public class SoundManagerTests
{
    private readonly SoundManager mSounds = new();
    private readonly List<SoundEvent> mRequested = [];

    /// <summary>
    /// SoundOrSilenceAlert gathers its candidates through this handler, so changing mRequested
    /// changes which alert it picks.
    /// </summary>
    public void HandleEvent(AudibleAlertRequested evt) => evt.RequestedAlerts.AddRange(mRequested);

    private Task Finished(SoundEvent soundEvent)
    {
        // Reads the private mSoundPlayers dictionary by reflection; the handler has to be attached
        // before Play, or a short sound could end before anything listens.
        var players = (Dictionary<SoundEvent, SoundPlayer>)typeof(SoundManager)
            .GetField("mSoundPlayers", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(mSounds)!;
        var done = new TaskCompletionSource();
        players[soundEvent].MediaEnded += (_, _) => done.TrySetResult();
        return done.Task;
    }

    [Fact]
    public async Task Play_ReachesThePlayerWhichReportsDone()
    {
        var finished = Finished(SoundEvent.HandoffRequest);
        mSounds.Play(SoundEvent.HandoffRequest);
        await finished.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task LoopingAlert_TakesTheHighestRequest_AndMutesOneShotSoundsUntilSilenced()
    {
        EventBus.Register(this);
        try
        {
            mRequested.AddRange([SoundEvent.SpecialCode, SoundEvent.ConflictAlert, SoundEvent.Mci]);
            mSounds.SoundOrSilenceAlert();
            // ConflictAlert wins over SpecialCode and Mci here, and once it is removed Mci wins
            // over SpecialCode.
            Assert.Equal(SoundEvent.ConflictAlert, mSounds.CurrentAudibleAlert);

            var muted = Finished(SoundEvent.Error);
            mSounds.Play(SoundEvent.Error);
            // While a looping alert sounds, the Error player must not report an end within 600 ms.
            await Task.Delay(600);
            Assert.False(muted.IsCompleted);

            mRequested.Remove(SoundEvent.ConflictAlert);
            mSounds.SoundOrSilenceAlert();
            Assert.Equal(SoundEvent.Mci, mSounds.CurrentAudibleAlert);

            mRequested.Clear();
            mSounds.SoundOrSilenceAlert();
            Assert.Null(mSounds.CurrentAudibleAlert);
            // With no alert left, the second Play of Error completes the same task that stayed
            // pending.
            mSounds.Play(SoundEvent.Error);
            await muted.WaitAsync(TimeSpan.FromSeconds(5));
        }
        finally
        {
            EventBus.Unregister(this);
        }
    }
}
