/*
 * Works out which audible alert this STARS display should ask for and tells the sound manager when
 * that request changes. It registers on the event bus in the display's event scope, and it answers
 * AudibleAlertRequested by adding its current request to the event's list. SoundOrSilenceAlert
 * picks one alert in priority order: conflict alerts first, then the special-code alert. When the
 * display signs out or its position is deactivated, the request is cleared and the sound manager
 * is told. Dispose unregisters from the bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Ui.Displays.Stars.ShortTermConflicts;
using Quamerio.Nas.Crc.Ui.Displays.Stars.Tracks;
using Quamerio.Nas.Crc.Ui.Sounds;

namespace Quamerio.Nas.Crc.Ui.Displays.Stars;

public class AudibleAlertManager : IAudibleAlertManager, IDisposable
{
    private bool mIsDisposed;
    /// <summary>
    /// Null means no alert is requested, either because nothing qualifies or because the display is
    /// inactive or signed out.
    /// </summary>
    private SoundEvent? mRequestedAudibleAlert;

    private readonly StarsDisplayContext mDisplayContext;
    private readonly ITrackRepository mTrackRepository;
    private readonly IShortTermConflictRepository mShortTermConflictRepository;
    private readonly ISoundManager mSoundManager;

    public AudibleAlertManager(StarsDisplayContext displayContext, ITrackRepository trackRepository, IShortTermConflictRepository shortTermConflictRepository, ISoundManager soundManager)
    {
        mDisplayContext = displayContext;
        mTrackRepository = trackRepository;
        mShortTermConflictRepository = shortTermConflictRepository;
        mSoundManager = soundManager;

        // Registers in the display's own scope, so only that display's events reach these
        // handlers.
        EventBus.Register(this, displayContext.EventScope);
    }

    public void HandleEvent(DisplaySignedOut evt)
    {
        // Don't request any alerts and turn off sound
        mRequestedAudibleAlert = null;
        mSoundManager.SoundOrSilenceAlert();
    }

    public void HandleEvent(PositionDeactivated evt)
    {
        // Don't request any alerts and turn off sound
        mRequestedAudibleAlert = null;
        mSoundManager.SoundOrSilenceAlert();
    }

    public void HandleEvent(AudibleAlertRequested evt)
    {
        // Adds nothing when no alert is requested.
        if (mRequestedAudibleAlert != null)
            evt.RequestedAlerts.Add(mRequestedAudibleAlert.Value);
    }

    public void SoundOrSilenceAlert()
    {
        SoundEvent? audibleAlert = null;

        // An inactive display leaves audibleAlert null, which clears any earlier request below.
        if (mDisplayContext.IsActive)
        {
            var ctrConflicts = new List<ShortTermConflict>();

            // MCI and Conflict CA
            foreach (var conflict in mShortTermConflictRepository.GetAll())
            {
                if (!conflict.IsAcknowledged)
                {
                    // The track lookups are stored on the conflict so later passes reuse them. A
                    // lookup that returns null is tried again next time, because the property
                    // pattern fails on null, so a conflict with a missing track is skipped.
                    if ((conflict.TrackA ??= mTrackRepository.Get(conflict.TrackIdA)) is { IsCaInhibited: false } &&
                        (conflict.TrackB ??= mTrackRepository.Get(conflict.TrackIdB)) is { IsCaInhibited: false })
                        ctrConflicts.Add(conflict);
                }
            }

            if (ctrConflicts.Count > 0)
            {
                audibleAlert = SoundEvent.Mci; // conflict own track with other track (non-local) or non-own track (non-local)
                // The filter above ensures both tracks are non-null here. One fully associated
                // conflict upgrades the alert from Mci to ConflictAlert.
                if (ctrConflicts.Exists(c => c.TrackA.IsAssociated && c.TrackB.IsAssociated))
                    audibleAlert = SoundEvent.ConflictAlert; // conflict own track with other track (local) or non-own track (local)
            }

            // SPC CA - only local facility is primary
            if (audibleAlert == null && mDisplayContext.Settings.IsPrimary)
            {
                // A track counts only if it is squawking SPC, is ours, forced to a full data block
                // or unassociated, is unacknowledged both globally and locally, and its alert
                // window has not yet passed in local time.
                if (mTrackRepository.GetAll().Any(t => t.IsSquawkingSpc &&
                                                       (t.IsOurTrack || t.ForceFdb || !t.IsAssociated) &&
                                                       !t.IsSpcAcknowledged &&
                                                       !t.IsSpcAcknowledgedLocally &&
                                                       t.SoundSpcAlertUntil > DateTime.Now))
                    audibleAlert = SoundEvent.SpecialCode;
            }
        }

        // The sound manager is only prompted when the request changes, so repeated calls with the
        // same result do nothing.
        if (mRequestedAudibleAlert != audibleAlert)
        {
            mRequestedAudibleAlert = audibleAlert;

            // The sound manager is also skipped when it is already playing the newly requested
            // alert.
            if (mRequestedAudibleAlert != mSoundManager.CurrentAudibleAlert)
            {
                mSoundManager.SoundOrSilenceAlert();
            }
        }
    }
    
    /// <summary>
    /// The flag makes repeated calls do nothing. Unregistering happens only on the disposing path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!mIsDisposed)
        {
            if (disposing)
            {
                EventBus.Unregister(this);
            }
            
            mIsDisposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
