/*
 * Manages a voice client reached through AfvNative handles: it creates the handle when a client
 * session starts, picks the audio API and devices from GeneralSettings, connects to the voice
 * server and reconnects after drops, and destroys the handle when the session ends. Its central
 * state is TransceiverSets, which holds at most one Primary set plus Secondary and Extension sets,
 * each tied to a position and its frequency. Session events and UI toggles change the flags on
 * these sets. SyncTransceiverSetState then pushes the flags to the voice client, and
 * SendFrequencies reports the transmit and listen frequencies to the session. Voice callbacks are
 * moved onto the UI thread before they touch any of this state.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using Avalonia.Threading;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Data.Facilities;

namespace Quamerio.Nas.Crc.Voice;

public class VoiceManager : IVoiceManager, IDisposable
{
    /// <summary>
    /// Used only when OverrideServerUrl was not called; the choice is made once, when InitializeAfv
    /// creates the handle.
    /// </summary>
    private const string DEFAULT_SERVER_URL = "https://voice1.quamerio.net";
    /// <summary>
    /// Seconds between reconnect attempts after an unintended disconnect. The first retry happens
    /// at once in HandleVoiceDisconnected, so two failed retries are followed by attempts at 10 and
    /// then 20 seconds.
    /// </summary>
    private const int RECONNECT_INTERVAL_SEC = 10;

    private bool mIsDisposed;
    /// <summary>
    /// Last PTT state passed to SetPtt. It is recorded even before a handle exists, so
    /// ToggleTransmitEnabled can mark a newly enabled set as transmitting while the key is already
    /// held.
    /// </summary>
    private bool mIsPttDown;
    /// <summary>
    /// Besides choosing the server, a non-null value lets IsVoiceEnabledEnvironment allow voice in
    /// a session that is not live.
    /// </summary>
    private string? mServerUrlOverride;
    /// <summary>
    /// Zero means no voice client. InitializeAfv sets it and ShutDown zeroes it again;
    /// IsAfvInitialized and EnsureAfvIsInitialized test it before AfvNative calls that need a live
    /// handle.
    /// </summary>
    private nint mAfvHandle;
    /// <summary>
    /// Stays null until SetAudioApi finds an API; GetAudioDevices refuses to run while it is null.
    /// </summary>
    private uint? mAudioApiId;

    /// <summary>
    /// Held in a field so the delegate handed to AfvNative.RaiseClientEvent stays reachable for the
    /// manager's lifetime; a delegate passed only as a temporary could be collected while the
    /// client still calls it.
    /// </summary>
    private readonly AfvNative.EventCallback mEventCallback;
    /// <summary>
    /// A DispatcherTimer raises Tick on the UI thread, the same thread AfvEventHandler switches to,
    /// so reconnect attempts never run alongside event handling.
    /// </summary>
    private readonly DispatcherTimer mReconnectTimer = new() { Interval = TimeSpan.FromSeconds(RECONNECT_INTERVAL_SEC) };

    /// <summary>
    /// True from DisconnectVoice until the voice-disconnected callback arrives. Disconnect callers
    /// check it, so a second disconnect is not issued while one is pending.
    /// </summary>
    private bool mVoiceIsDisconnecting;
    /// <summary>
    /// Set by DisconnectVoice to the opposite of its dueToError argument. HandleVoiceDisconnected
    /// reads it to choose between a plain notice and a reconnect attempt.
    /// </summary>
    private bool mDisconnectWasIntentional;
    /// <summary>
    /// True only when HandleMicTestStarted had to start audio itself, so HandleMicTestStopped stops
    /// audio in just that case and leaves already running audio alone.
    /// </summary>
    private bool mStopAudioAfterMicTest;

    private readonly GeneralSettings mGeneralSettings;
    private readonly ISessionManager mSessionManager;
    private readonly INavDataRepository mNavDataRepository;

    /// <summary>
    /// Read fresh on each use, so every method below sees whatever session the session manager
    /// currently holds.
    /// </summary>
    private ClientSession CurrentSession => mSessionManager.CurrentSession;

    private bool IsAfvInitialized => mAfvHandle != IntPtr.Zero;

    /// <summary>
    /// The &amp;&amp; short-circuit keeps AfvNative.IsAudioRunning from being called with a zero
    /// handle.
    /// </summary>
    private bool IsAudioRunning => IsAfvInitialized && AfvNative.IsAudioRunning(mAfvHandle);

    /// <summary>
    /// Voice connects only after a server session has started, and only when that session is live
    /// or a server URL override is set. For example, a non-live session with an override still
    /// connects.
    /// </summary>
    private bool IsVoiceEnabledEnvironment
    {
        get { return CurrentSession.IsServerSessionStarted && (CurrentSession.IsLive || mServerUrlOverride != null); }
    }

    public bool IsVoiceConnected => IsAfvInitialized && AfvNative.IsVoiceConnected(mAfvHandle);

    public bool IsApiConnected => IsAfvInitialized && AfvNative.IsApiConnected(mAfvHandle);

    /// <summary>
    /// Shared by every method in this class: the Primary set is created via
    /// CreatePrimaryTransceiverSet, and Secondary and Extension sets are added alongside it. Each
    /// change is announced on EventBus.
    /// </summary>
    public List<TransceiverSet> TransceiverSets { get; } = [];

    /// <summary>
    /// Keyed by frequency. Each list holds at most one record per callsign and is trimmed to the
    /// transmitting stations plus the three latest finished ones.
    /// </summary>
    public Dictionary<int, List<StationTransmitRecord>> StationTransmitHistory { get; } = new();

    public bool IsAnyFrequencyTransmitEnabled => TransceiverSets.Any(t => t.IsTransmitEnabled);

    public VoiceManager(GeneralSettings generalSettings, ISessionManager sessionManager,
        INavDataRepository navDataRepository)
    {
        mGeneralSettings = generalSettings;
        mSessionManager = sessionManager;
        mNavDataRepository = navDataRepository;
        // The timer is wired here but only started by HandleVoiceDisconnected.
        mReconnectTimer.Tick += ReconnectTimer_Tick;
        // The method group becomes one delegate instance, which is the same one later passed to
        // RaiseClientEvent.
        mEventCallback = AfvEventHandler;
        // Undone in Dispose.
        EventBus.Register(this);
    }

    /// <summary>
    /// Creates the voice client and then fills TransceiverSets from the profile. InitializeAfv
    /// catches its own failures, so the sets are still built when the client could not be created.
    /// </summary>
    public void HandleEvent(ClientSessionStarted _)
    {
        try
        {
            InitializeAfv();
            PopulateTransceiverSetsFromProfile();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Tears down in this order: it stops the reconnect timer so a tick cannot reconnect,
    /// disconnects, destroys the handle, and then drops all sets and history.
    /// </summary>
    public void HandleEvent(ClientSessionEnded _)
    {
        try
        {
            mReconnectTimer.Stop();

            // Disconnect if still connected
            if (IsVoiceConnected && !mVoiceIsDisconnecting)
            {
                // The disconnect is marked intentional, so HandleVoiceDisconnected will not try to
                // reconnect.
                DisconnectVoice(false);
            }
            
            // Shut AFV down
            ShutDown();
            
            // Clear state
            TransceiverSets.Clear();
            StationTransmitHistory.Clear();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Because this is async void, there is no Task for a caller to observe, so all exceptions are
    /// caught here. The handler ensures a receive-enabled primary set exists for the session's
    /// primary position: a set for another position is replaced, a matching one only gets receive
    /// turned on, and a missing one is created.
    /// </summary>
    public async void HandleEvent(ServerSessionStarted _)
    {
        try
        {
            var primarySet = GetPrimaryTransceiverSet();

            if (primarySet is not null)
            {
                // CreatePrimaryTransceiverSet throws while a primary exists, which is why the old
                // one is deleted before the new one is created.
                if (primarySet.Position.Id != CurrentSession.PrimaryPosition.Id)
                {
                    DeletePrimaryTransceiverSet();
                    primarySet = CreatePrimaryTransceiverSet(CurrentSession.PrimaryFacility.Id, CurrentSession.PrimaryPosition);
                    primarySet.IsReceiveEnabled = true;
                    AddTransceiverSet(primarySet);
                }
                else
                {
                    primarySet.IsReceiveEnabled = true;
                    EventBus.Publish(this, new TransceiverSetStateChanged(primarySet));
                }
            }
            else
            {
                primarySet = CreatePrimaryTransceiverSet(CurrentSession.PrimaryFacility.Id, CurrentSession.PrimaryPosition);
                primarySet.IsReceiveEnabled = true;
                AddTransceiverSet(primarySet);
            }

            // Delete any secondary sets that are duplicates of the primary
            DeleteRedundantSecondaryTransceiverSets();

            // Connect to voice
            if (IsVoiceEnabledEnvironment && !IsVoiceConnected)
            {
                // Connect finishes later. The VoiceServerConnected callback then syncs each set to
                // the client, so no frequencies are added here.
                ConnectVoice();
            }
            
            // Runs whether or not voice connected, so the session learns the listen list,
            // including the primary frequency, either way.
            await SendFrequencies();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Acts only on Disconnected. Extension sets are removed, while primary and secondary sets keep
    /// their positions but lose every state flag, so a later ServerSessionStarted can reuse them.
    /// </summary>
    public void HandleEvent(ConnectionStateChanged evt)
    {
        // Only handle when we lose the connection
        if (evt.ConnectionState != ConnectionState.Disconnected)
        {
            return;
        }
        
        // Stop reconnect timer
        mReconnectTimer.Stop();
        
        // Clear non-primaries
        foreach (var set in TransceiverSets.Where(t => t.IsExtension).ToList())
        {
            // Removing inside the loop works because the loop walks a ToList copy; walking the
            // live list would throw on the first removal.
            TransceiverSets.Remove(set);
            EventBus.Publish(this, new TransceiverSetDeleted(set));
        }
        
        // Clear states
        foreach (var set in TransceiverSets)
        {
            set.IsTransmitEnabled = false;
            set.IsTransmitting = false;
            set.IsReceiveEnabled = false;
            set.IsReceiving = false;
            set.IsOnSpeaker = false;
            set.IsCrossCoupled = false;
            set.IsCrossCoupledAcross = false;
            
            // Each cleared set is published separately so listeners refresh every one.
            EventBus.Publish(this, new TransceiverSetStateChanged(set));
        }
        
        // Disconnect voice
        try
        {
            // The mVoiceIsDisconnecting check avoids repeating a disconnect that is already under
            // way.
            if (IsVoiceConnected && !mVoiceIsDisconnecting)
            {
                DisconnectVoice(false);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Turns on receive and transmit for the primary set only; secondary sets keep their state.
    /// When there is no primary set, nothing is published or sent.
    /// </summary>
    public async void HandleEvent(ServerSessionActivated _)
    {
        try
        {
            var primarySet = GetPrimaryTransceiverSet();
            if (primarySet is null) return;

            primarySet.IsReceiveEnabled = true;
            primarySet.IsTransmitEnabled = true;

            if (IsVoiceConnected)
            {
                // When voice is not connected, only the flags change; HandleVoiceConnected applies
                // them once the connection comes up.
                SyncTransceiverSetState(primarySet);
            }

            EventBus.Publish(this, new TransceiverSetStateChanged(primarySet));
            await SendFrequencies();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Removes transmit from every receive-enabled set that had transmit enabled or was
    /// transmitting, and leaves receive on. Frequencies are re-sent only if a set changed. For
    /// example, with a primary on RX+TX and a secondary on RX only, just the primary changes and
    /// one SendFrequencies call follows.
    /// </summary>
    public async void HandleEvent(ServerSessionDeactivated _)
    {
        try
        {
            var updated = false;

            foreach (var set in TransceiverSets)
            {
                // Sets without receive are skipped even if their transmit flags are still set.
                if (!set.IsReceiveEnabled) continue;
                if (!set.IsTransmitEnabled && !set.IsTransmitting) continue;

                set.IsTransmitEnabled = false;
                set.IsTransmitting = false;

                if (IsVoiceConnected)
                {
                    SyncTransceiverSetState(set);
                }

                EventBus.Publish(this, new TransceiverSetStateChanged(set));
                updated = true;
            }

            if (updated)
            {
                await SendFrequencies();
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }

    /// <summary>
    /// Handles only primary position changes. The primary set is rebuilt for the new position and
    /// keeps its speaker and transmit flags. When the old position used another frequency, it stays
    /// as a receive-enabled secondary that takes the old transmit, speaker and cross-couple flags.
    /// </summary>
    public async void HandleEvent(ActivePositionChanged evt)
    {
        if (!evt.IsPrimary) return;
        
        try
        {
            var existing = GetPrimaryTransceiverSet();
            // Flags are captured before the old set is deleted; a missing set counts as all false.
            var wasTransmitEnabled = existing?.IsTransmitEnabled ?? false;
            var wasOnSpeaker = existing?.IsOnSpeaker ?? false;
            var wasCrossCoupled = existing?.IsCrossCoupled ?? false;
            var wasCrossCoupledAcross = existing?.IsCrossCoupledAcross ?? false;
            
            if (existing is not null)
            {
                // DeletePrimaryTransceiverSet may add a secondary for the old position itself when
                // the profile lists it. The Find further down then reuses that set instead of
                // making a second one.
                DeletePrimaryTransceiverSet();

                // Only a receive-enabled set has had its frequency added to the client through
                // SyncTransceiverSetState, so only then is there something to remove.
                if (IsVoiceConnected && existing.IsReceiveEnabled)
                {
                    RemoveFrequency(existing.Frequency);
                }
            }

            // A primary can be created here because the delete above left none. The receive,
            // speaker and transmit flags are set before AddTransceiverSet, so the added event
            // already carries them.
            var primarySet = CreatePrimaryTransceiverSet(CurrentSession.PrimaryFacility.Id, CurrentSession.PrimaryPosition);
            primarySet.IsReceiveEnabled = true;
            if (wasOnSpeaker)
            {
                primarySet.IsOnSpeaker = true;
            }
            if (wasTransmitEnabled)
            {
                primarySet.IsTransmitEnabled = true;
            }
            AddTransceiverSet(primarySet);

            // Delete any secondary sets that are duplicates of the primary
            DeleteRedundantSecondaryTransceiverSets();

            // Pushes the new primary's flags to the client. When voice is offline,
            // HandleVoiceConnected does this later.
            if (IsVoiceConnected)
            {
                SyncTransceiverSetState(primarySet);
            }

            EventBus.Publish(this, new TransceiverSetStateChanged(primarySet));

            // Create a secondary set for the old primary position
            if (evt.OldPosition.Frequency != evt.NewPosition.Frequency)
            {
                // Example: moving the primary from a position on frequency A to one on frequency B
                // leaves a secondary on A that receives, and that transmits if the old primary
                // did. When A equals B, no secondary is made.
                var transceiverSet =
                    TransceiverSets.Find(t => t.IsSecondary && t.Frequency == evt.OldPosition.Frequency);
                if (transceiverSet is null)
                {
                    transceiverSet =
                        CreateSecondaryTransceiverSet(CurrentSession.PrimaryFacility.Id, evt.OldPosition);
                    AddTransceiverSet(transceiverSet);
                }

                transceiverSet.IsReceiveEnabled = true;
                if (wasTransmitEnabled)
                {
                    transceiverSet.IsTransmitEnabled = true;
                }
                if (wasOnSpeaker)
                {
                    transceiverSet.IsOnSpeaker = true;
                }
                // The across state sets both flags, which is the same pair ToggleCrossCoupleAcross
                // uses for its two-way state.
                if (wasCrossCoupledAcross)
                {
                    transceiverSet.IsCrossCoupled = true;
                    transceiverSet.IsCrossCoupledAcross = true;
                }
                else if (wasCrossCoupled)
                {
                    transceiverSet.IsCrossCoupled = true;
                }

                if (IsVoiceConnected)
                {
                    SyncTransceiverSetState(transceiverSet);
                }

                EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));
            }

            // One send covers both the new primary and the secondary for the old position.
            await SendFrequencies();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Event handler exception");
        }
    }
    
    /// <summary>
    /// Creates and configures the client handle. The order matters: SetAudioApi must set
    /// mAudioApiId before the device setters can list devices. Any exception is logged, and the
    /// steps after it are skipped.
    /// </summary>
    private void InitializeAfv()
    {
        try
        {
            var product = GetType().Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            var version =
                GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            // Product and informational version are joined by a space, so product P with version V
            // gives "P V". A missing attribute contributes an empty string.
            var clientId = $"{product} {version}";

            // The server URL is fixed here, so a later OverrideServerUrl only takes effect at the
            // next client session start.
            mAfvHandle = AfvNative.Create(clientId, PathProvider.AudioSamplesFolderPath,
                mServerUrlOverride ?? DEFAULT_SERVER_URL, PathProvider.AFVLogFilePath);
            // Registered before device setup and connection, so events raised from this point on
            // reach AfvEventHandler.
            AfvNative.RaiseClientEvent(mAfvHandle, mEventCallback);

            SetAudioApi();
            SetInputDevice();
            SetHeadsetDevice();
            SetSpeakerDevice();
            // The setting is negated because it stores "disable" while the client call takes
            // "enable".
            AfvNative.SetEnableOutputEffects(mAfvHandle, !mGeneralSettings.DisableAudioEffects);
            AfvNative.SetHardware(mAfvHandle, HardwareType.RockwellCollins2100);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error initializing voice");
        }
    }

    /// <summary>
    /// Disconnects, stops audio and destroys the handle, in that order, and then zeroes mAfvHandle.
    /// After that, IsAfvInitialized is false and EnsureAfvIsInitialized throws. If Destroy throws,
    /// the error is logged and mAfvHandle keeps its old value.
    /// </summary>
    private void ShutDown()
    {
        try
        {
            if (IsVoiceConnected && !mVoiceIsDisconnecting)
            {
                DisconnectVoice(false);
            }

            if (IsAudioRunning)
            {
                AfvNative.StopAudio(mAfvHandle);
            }

            AfvNative.Destroy(mAfvHandle);
            mAfvHandle = IntPtr.Zero;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error shutting down voice");
        }
    }
    
    /// <summary>
    /// StopAudio and StartAudio catch their own client errors. The outer catch therefore mostly
    /// sees the not-initialized exception, which stops the sequence before StartAudio.
    /// </summary>
    private void ResetAudio()
    {
        try
        {
            StopAudio();
            StartAudio();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error resetting audio");
        }
    }

    /// <summary>
    /// The first call off the UI thread uses Invoke, which blocks until the UI thread has run the
    /// recursive call; that call passes CheckAccess and does the work. Because the wait is
    /// synchronous, data1 and data2 are still read before this callback returns. The switch reads
    /// either an int that data1 points to, or ANSI strings from data1 and data2, depending on the
    /// event type.
    /// </summary>
    private void AfvEventHandler(ClientEventType type, nint data1, nint data2)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Invoke(() => { AfvEventHandler(type, data1, data2); });
            return;
        }

        try
        {
            switch (type)
            {
                case ClientEventType.ApiServerConnected:
                    Serilog.Log.Information("Voice API server connected");
                    break;

                case ClientEventType.ApiServerDisconnected:
                    Serilog.Log.Information("Voice API server disconnected");
                    break;

                case ClientEventType.ApiServerError:
                    // The session is torn down as an error, which lets HandleVoiceDisconnected
                    // reconnect, only when the API link reports itself down. An error while the
                    // link stays up is just logged.
                    var apiError = (ApiSessionError)Marshal.ReadInt32(data1);
                    Serilog.Log.Error("API server error: {Err}", apiError);

                    if (!IsApiConnected)
                    {
                        DisconnectVoice(true);
                    }

                    break;

                case ClientEventType.VoiceServerConnected:
                    HandleVoiceConnected();
                    break;

                case ClientEventType.VoiceServerDisconnected:
                    HandleVoiceDisconnected();
                    break;

                case ClientEventType.VoiceServerChannelError:
                    var channelError = Marshal.ReadInt32(data1);
                    Serilog.Log.Error("Received voice server channel error: {ErrorNumber}", channelError);
                    break;

                case ClientEventType.VoiceServerError:
                    var voiceError = (VoiceSessionError)Marshal.ReadInt32(data1);
                    Serilog.Log.Error("Voice server error: {Err} - Ensure that you are not running any other voice client such as AFV Standalone or TrackAudio", voiceError);

                    // Same rule as the API error: tear down, marked as an error, only if the voice
                    // link is actually down.
                    if (!IsVoiceConnected)
                    {
                        DisconnectVoice(true);
                    }

                    break;

                case ClientEventType.FrequencyRxBegin:
                {
                    // The 32-bit value is read as Int32 and reinterpreted as uint. Casting back to
                    // int for SetReceivingState keeps the same bits, which matches the int
                    // frequencies stored on TransceiverSets.
                    var frequency = (uint)Marshal.ReadInt32(data1);
                    SetReceivingState((int)frequency, true);
                    Serilog.Log.Debug("FrequencyRxBegin: {Frequency}", frequency);
                    break;
                }

                case ClientEventType.FrequencyRxEnd:
                {
                    var frequency = (uint)Marshal.ReadInt32(data1);
                    SetReceivingState((int)frequency, false);
                    Serilog.Log.Debug("FrequencyRxEnd: {Frequency}", frequency);
                    break;
                }

                case ClientEventType.StationRxBegin:
                {
                    var frequency = (uint)Marshal.ReadInt32(data1);
                    // A null string pointer becomes "(unknown)", so history records always have a
                    // callsign, and all unknown stations share that single entry.
                    var callsign = Marshal.PtrToStringAnsi(data2) ?? "(unknown)";
                    HandleStationTransmitStarted((int)frequency, callsign);
                    Serilog.Log.Debug("StationRxBegin: {Frequency} {Callsign}", frequency, callsign);
                    break;
                }

                case ClientEventType.StationRxEnd:
                {
                    var frequency = (uint)Marshal.ReadInt32(data1);
                    var callsign = Marshal.PtrToStringAnsi(data2) ?? "(unknown)";
                    HandleStationTransmitEnded((int)frequency, callsign);
                    Serilog.Log.Debug("StationRxEnd: {Frequency} {Callsign}", frequency, callsign);
                    break;
                }
                
                case ClientEventType.AudioError:
                    // Only a non-null message is logged; a null pointer drops the event silently.
                    var error = Marshal.PtrToStringAnsi(data1);
                    if (error is not null)
                    {
                        Serilog.Log.Error("Audio error: {Err}", error);
                    }
                    break;
                
                case ClientEventType.InputDeviceError:
                    Serilog.Log.Error("Received input device error event");
                    break;
                
                case ClientEventType.AudioDeviceStoppedError:
                    var deviceName = Marshal.PtrToStringAnsi(data1) ?? "(unknown)";
                    Serilog.Log.Error("Audio device stopped: {DeviceName}", deviceName);
                    break;

                default:
                    Serilog.Log.Debug("Voice event received: {EventType}", type);
                    break;
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error in voice event handler");
        }
    }

    /// <summary>
    /// Keeps one record per callsign per frequency. An earlier record for the same callsign is
    /// dropped before the new one, stamped with the current UTC time, is appended, so the list
    /// stays in start order.
    /// </summary>
    private void HandleStationTransmitStarted(int frequency, string callsign)
    {
        if (!StationTransmitHistory.TryGetValue(frequency, out var history))
        {
            history = [];
            StationTransmitHistory[frequency] = history;
        }

        // Remove previous entries
        history.RemoveAll(r => r.Callsign == callsign);

        // Add new entry
        history.Add(new StationTransmitRecord(callsign, DateTime.UtcNow));
    }

    private void HandleStationTransmitEnded(int frequency, string callsign)
    {
        // With an empty list as the default, an unknown frequency behaves like one without a
        // record for this callsign: nothing is marked, and TrimTransmitHistory returns at once.
        var record = StationTransmitHistory
            .GetValueOrDefault(frequency, [])
            .Find(r => r.Callsign == callsign);

        if (record is not null)
        {
            record.EndTime = DateTime.UtcNow;
        }
        
        TrimTransmitHistory(frequency);
    }

    /// <summary>
    /// Keeps every record still transmitting plus the three that ended most recently. Example: A to
    /// E ended at times 1 to 5 and F is still transmitting. Ordered by end time this gives E, D, C,
    /// B, A; Skip(3) marks B and A, leaving C, D, E and F in their original order. The list is
    /// replaced rather than edited. EndTime!.Value relies on each record that is not transmitting
    /// having an end time.
    /// </summary>
    private void TrimTransmitHistory(int frequency)
    {
        if (!StationTransmitHistory.TryGetValue(frequency, out var history))
        {
            return;
        }
        
        // Find all stations that have completed their tx
        var completedTransmits = history
            .Where(r => !r.IsTransmitting)
            .OrderByDescending(r => r.EndTime!.Value);
        
        // Remove those that are not the last 3
        var toDelete = completedTransmits
            .Skip(3)
            .ToList();
        
        StationTransmitHistory[frequency] = history.Except(toDelete).ToList();
    }

    /// <summary>
    /// Called before client calls whose failure here should reach the caller instead of being
    /// logged.
    /// </summary>
    private void EnsureAfvIsInitialized()
    {
        if (mAfvHandle == IntPtr.Zero)
        {
            throw new ApplicationException("Voice client is not initialized.");
        }
    }

    /// <summary>
    /// Changes IsVoiceEnabledEnvironment immediately, but the server URL only at the next
    /// InitializeAfv.
    /// </summary>
    public void OverrideServerUrl(string url)
    {
        mServerUrlOverride = url;
    }

    /// <summary>
    /// EnsureAfvIsInitialized sits outside the try, so its exception reaches the caller. Client
    /// errors are logged and return whatever entries were gathered, possibly none. The list holds
    /// only what the callback added before GetAudioApis returned, and names that are null are
    /// skipped.
    /// </summary>
    public List<AudioApi> GetAudioApis()
    {
        EnsureAfvIsInitialized();

        var apis = new List<AudioApi>();

        try
        {
            AfvNative.AudioApiCallback callback = (id, namePtr) =>
            {
                var name = Marshal.PtrToStringAnsi(namePtr);
                if (name is not null)
                {
                    apis.Add(new AudioApi(id, name));
                }
            };

            AfvNative.GetAudioApis(mAfvHandle, callback);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error fetching audio APIs");
        }

        return apis;
    }

    public List<AudioDevice> GetInputDevices()
    {
        return GetAudioDevices(true);
    }

    public List<AudioDevice> GetOutputDevices()
    {
        return GetAudioDevices(false);
    }

    /// <summary>
    /// Needs both a handle and an audio API id; input selects the input listing or the output
    /// listing. Devices with a null id or name are dropped.
    /// </summary>
    private List<AudioDevice> GetAudioDevices(bool input)
    {
        EnsureAfvIsInitialized();

        if (mAudioApiId is null)
        {
            throw new ApplicationException("Audio API has not been set.");
        }

        var devices = new List<AudioDevice>();

        try
        {
            AfvNative.AudioInterfaceCallback callback = (idPtr, namePtr, isDefault) =>
            {
                var id = Marshal.PtrToStringAnsi(idPtr);
                if (id is not null)
                {
                    var name = Marshal.PtrToStringAnsi(namePtr);
                    if (name is not null)
                    {
                        devices.Add(new AudioDevice(id, name, isDefault));
                    }
                }
            };

            if (input)
            {
                AfvNative.GetAudioInputDevices(mAfvHandle, mAudioApiId.Value, callback);
            }
            else
            {
                AfvNative.GetAudioOutputDevices(mAfvHandle, mAudioApiId.Value, callback);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error fetching audio devices");
        }

        return devices;
    }

    /// <summary>
    /// An uninitialized handle throws to the caller; errors from the client call itself are only
    /// logged.
    /// </summary>
    private void StartAudio()
    {
        EnsureAfvIsInitialized();

        try
        {
            AfvNative.StartAudio(mAfvHandle);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error starting audio");
        }
    }

    private void StopAudio()
    {
        EnsureAfvIsInitialized();

        try
        {
            AfvNative.StopAudio(mAfvHandle);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error stopping audio");
        }
    }

    /// <summary>
    /// Has no try, so both the not-initialized exception and client errors reach the caller.
    /// </summary>
    public double GetInputVu()
    {
        EnsureAfvIsInitialized();

        return AfvNative.GetInputVu(mAfvHandle);
    }

    /// <summary>
    /// Stops reconnect attempts, clears both disconnect flags, and pushes every primary and
    /// secondary set to the client. Extension sets are skipped because AddFrequency sends their
    /// transceivers as part of the primary frequency.
    /// </summary>
    private void HandleVoiceConnected()
    {
        mReconnectTimer.Stop();
        EnsureAfvIsInitialized();

        Serilog.Log.Information("Voice server connected");
        EventBus.Notify("Connected to voice server.");
        
        mVoiceIsDisconnecting = false;
        mDisconnectWasIntentional = false;

        // Add frequencies
        foreach (var transceiverSet in TransceiverSets)
        {
            if (transceiverSet.IsExtension) continue;
            SyncTransceiverSetState(transceiverSet);
        }
        
        // Notify others
        EventBus.Publish(this, VoiceServerConnected.Instance);
    }

    /// <summary>
    /// There are three outcomes: an intentional disconnect gives a notice; an unintended one with a
    /// server session reconnects at once and then every 10 seconds via the timer; an unintended one
    /// without a session does nothing more. VoiceServerDisconnected is published in all three
    /// cases.
    /// </summary>
    private void HandleVoiceDisconnected()
    {
        EnsureAfvIsInitialized();
        mVoiceIsDisconnecting = false;

        if (mDisconnectWasIntentional)
        {
            Serilog.Log.Information("Voice server disconnected");
            EventBus.Notify("Disconnected from voice server.");
        }
        else if (CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Disconnected from voice server. Attempting reconnect...");
            ConnectVoice();
            mReconnectTimer.Start();
        }
        
        EventBus.Publish(this, VoiceServerDisconnected.Instance);
    }

    /// <summary>
    /// Builds the lists from primary and secondary sets only. For example, a primary with RX+TX on
    /// A and a secondary with RX on B give transmit [A] and listen [A, B], in TransceiverSets
    /// order. Failures are logged, so awaiting callers never see them.
    /// </summary>
    private async Task SendFrequencies()
    {
        var transmit = TransceiverSets.Where(t => !t.IsExtension && t.IsTransmitEnabled).Select(t => t.Frequency)
            .ToList();
        var listen = TransceiverSets.Where(t => !t.IsExtension && t.IsReceiveEnabled).Select(t => t.Frequency)
            .ToList();
        try
        {
            await CurrentSession.SendFrequencies(transmit, listen);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error sending frequencies to server");
        }
    }

    /// <summary>
    /// Picks the API named in settings, otherwise the first one listed. For example, a configured
    /// name X with APIs [Y, Z] picks Y. With no APIs it logs and returns, leaving mAudioApiId and
    /// the client unchanged, so on the first run it stays null.
    /// </summary>
    private void SetAudioApi()
    {
        var apis = GetAudioApis();

        uint id;
        if (mGeneralSettings.AudioApiName is not null)
        {
            var api = apis.FirstOrDefault(a => a.Name == mGeneralSettings.AudioApiName);
            if (api is not null)
            {
                id = api.Id;
            }
            else
            {
                if (apis.Count == 0)
                {
                    Serilog.Log.Error("No audio APIs were found.");
                    return;
                }

                id = apis.First().Id;
            }
        }
        else
        {
            if (apis.Count == 0)
            {
                Serilog.Log.Error("No audio APIs were found.");
                return;
            }

            id = apis.First().Id;
        }

        // Stored before the client call, so device listing uses this id even if SetAudioApi on the
        // client fails.
        mAudioApiId = id;

        try
        {
            AfvNative.SetAudioApi(mAfvHandle, mAudioApiId.Value);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting audio API");
        }
    }

    /// <summary>
    /// Prefers the settings device when it is listed, then the default device, then the first one
    /// listed. OrderByDescending puts true before false and is stable, so [A, B(default), C] gives
    /// B and [A, C] gives A.
    /// </summary>
    private void SetInputDevice()
    {
        // Get input devices
        var inputDevices = GetInputDevices();

        if (inputDevices.Count == 0)
        {
            Serilog.Log.Error("No microphone device detected.");
            return;
        }

        try
        {
            if (mGeneralSettings.MicrophoneDeviceId is not null)
            {
                // Try select config device
                var device = inputDevices.FirstOrDefault(d => d.Id == mGeneralSettings.MicrophoneDeviceId);
                if (device is not null)
                {
                    AfvNative.SetAudioInputDevice(mAfvHandle, device.Id);
                    return;
                }
            }

            // Else select default device or first available
            AfvNative.SetAudioInputDevice(mAfvHandle, inputDevices
                .OrderByDescending(d => d.IsDefault)
                .First().Id);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting input device");
        }
    }

    /// <summary>
    /// Same choice as SetInputDevice, for the headset output. An empty list returns without
    /// logging.
    /// </summary>
    private void SetHeadsetDevice()
    {
        // Get output devices
        var outputDevices = GetOutputDevices();

        if (outputDevices.Count == 0)
        {
            return;
        }

        try
        {
            if (mGeneralSettings.HeadsetDeviceId is not null)
            {
                // Try select config device
                var device = outputDevices.FirstOrDefault(d => d.Id == mGeneralSettings.HeadsetDeviceId);
                if (device is not null)
                {
                    AfvNative.SetAudioOutputDevice(mAfvHandle, device.Id);
                    return;
                }
            }

            // Else select default device or first available
            AfvNative.SetAudioOutputDevice(mAfvHandle, outputDevices
                .OrderByDescending(d => d.IsDefault)
                .First().Id);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting headset output device");
        }
    }

    /// <summary>
    /// Uses the same output listing as the headset, so without settings both end up on the same
    /// default device.
    /// </summary>
    private void SetSpeakerDevice()
    {
        // Get output devices
        var outputDevices = GetOutputDevices();

        if (outputDevices.Count == 0)
        {
            return;
        }

        try
        {
            if (mGeneralSettings.SpeakerDeviceId is not null)
            {
                // Try select config device
                var device = outputDevices.FirstOrDefault(d => d.Id == mGeneralSettings.SpeakerDeviceId);
                if (device is not null)
                {
                    AfvNative.SetAudioSpeakersOutputDevice(mAfvHandle, device.Id);
                    return;
                }
            }

            // Else select default device or first available
            AfvNative.SetAudioSpeakersOutputDevice(mAfvHandle, outputDevices
                .OrderByDescending(d => d.IsDefault)
                .First().Id);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting speaker output device");
        }
    }

    /// <summary>
    /// Refuses to connect when no input device is listed. It trims the stored credentials and sets
    /// the session callsign before Connect. The result arrives later as VoiceServerConnected or an
    /// error event. Failures here, including an uninitialized handle, are only logged.
    /// </summary>
    private void ConnectVoice()
    {
        try
        {
            EnsureAfvIsInitialized();

            if (GetInputDevices().Count == 0)
            {
                Serilog.Log.Error(
                    "No microphone device detected! You will not be able to communicate on voice until you plug in a microphone device.");
                return;
            }

            AfvNative.SetCredentials(mAfvHandle, mGeneralSettings.UserId.Trim(), mGeneralSettings.Password.Trim());
            AfvNative.SetCallsign(mAfvHandle, CurrentSession.Callsign);
            AfvNative.Connect(mAfvHandle);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error connecting to voice server");
        }
    }

    /// <summary>
    /// The flags are set before Disconnect so they are already in place when the disconnect
    /// callback arrives. EnsureAfvIsInitialized sits before the try, so its exception reaches the
    /// caller.
    /// </summary>
    private void DisconnectVoice(bool dueToError)
    {
        Serilog.Log.Debug("Disconnecting from voice server; due to error? {DueToError}", dueToError);
        EnsureAfvIsInitialized();

        mDisconnectWasIntentional = !dueToError;
        mVoiceIsDisconnecting = true;

        try
        {
            AfvNative.Disconnect(mAfvHandle);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error disconnecting from voice server");
        }
    }

    /// <summary>
    /// Stops itself once voice is connected or the server session has ended; otherwise each tick
    /// makes another attempt.
    /// </summary>
    private void ReconnectTimer_Tick(object? sender, EventArgs e)
    {
        if (IsVoiceConnected || !CurrentSession.IsServerSessionStarted)
        {
            mReconnectTimer.Stop();
            return;
        }

        ConnectVoice();
    }

    public void SetPtt(bool down)
    {
        // Recorded before the initialization check, so the state is kept even without a client.
        mIsPttDown = down;

        if (!IsAfvInitialized)
        {
            return;
        }

        try
        {
            AfvNative.SetPtt(mAfvHandle, down);

            if (IsVoiceConnected)
            {
                // Transmitting flags change only while connected, but the PTT state is still
                // passed to the client when voice is down.
                SetTransmittingState(down);
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting PTT state");
        }
    }

    /// <summary>
    /// Only primary and secondary sets with transmit enabled are marked. For example, PTT down with
    /// a primary on TX and a secondary on RX only marks just the primary.
    /// </summary>
    private void SetTransmittingState(bool transmitting)
    {
        foreach (var set in TransceiverSets.Where(t => !t.IsExtension && t.IsTransmitEnabled))
        {
            set.IsTransmitting = transmitting;

            EventBus.Publish(this, new TransceiverSetStateChanged(set));
        }
    }

    /// <summary>
    /// Every non-extension set on the reported frequency gets the flag, and each one is published.
    /// </summary>
    private void SetReceivingState(int frequency, bool receiving)
    {
        foreach (var set in TransceiverSets.Where(t => !t.IsExtension && t.Frequency == frequency))
        {
            set.IsReceiving = receiving;
            EventBus.Publish(this, new TransceiverSetStateChanged(set));
        }
    }

    /// <summary>
    /// Starts audio only if it is not already running and remembers that it did, so stopping the
    /// test returns audio to its earlier state.
    /// </summary>
    public void HandleMicTestStarted()
    {
        if (!IsAudioRunning)
        {
            EnsureAfvIsInitialized();
            AfvNative.StartAudio(mAfvHandle);
            mStopAudioAfterMicTest = true;
        }
    }

    public void HandleMicTestStopped()
    {
        if (mStopAudioAfterMicTest)
        {
            EnsureAfvIsInitialized();
            AfvNative.StopAudio(mAfvHandle);
            mStopAudioAfterMicTest = false;
        }
    }

    /// <summary>
    /// Switches only the API; device selection is not redone here.
    /// </summary>
    public void HandleAudioApiChanged()
    {
        SetAudioApi();
    }
    
    /// <summary>
    /// Re-runs all three device choices. If audio is running it is restarted through ResetAudio; if
    /// not, nothing is started.
    /// </summary>
    public void HandleAudioDevicesChanged()
    {
        SetInputDevice();
        SetHeadsetDevice();
        SetSpeakerDevice();
        
        if (IsAudioRunning)
        {
            ResetAudio();
        }
    }
    
    /// <summary>
    /// Applies to receiving, non-extension sets routed to the headset, with each frequency set once
    /// through Distinct. For example, a HeadsetGainPercent of 80 sends 0.8.
    /// </summary>
    public void HandleHeadsetGainChanged()
    {
        if (!IsVoiceConnected) return;

        try
        {
            TransceiverSets
                .Where(t => t.IsReceiveEnabled && !t.IsExtension && !t.IsOnSpeaker)
                .Select(t => t.Frequency)
                .Distinct()
                .ToList()
                .ForEach(f => AfvNative.SetRadioGain(mAfvHandle, (uint)f, mGeneralSettings.HeadsetGainPercent / 100.0f));
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting headset device gain");
        }
    }

    /// <summary>
    /// Same as the headset case but for speaker-routed sets, using SpeakerGainPercent.
    /// </summary>
    public void HandleSpeakerGainChanged()
    {
        if (!IsVoiceConnected) return;

        try
        {
            TransceiverSets
                .Where(t => t.IsReceiveEnabled && !t.IsExtension && t.IsOnSpeaker)
                .Select(t => t.Frequency)
                .Distinct()
                .ToList()
                .ForEach(f => AfvNative.SetRadioGain(mAfvHandle, (uint)f, mGeneralSettings.SpeakerGainPercent / 100.0f));
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error setting speaker device gain");
        }
    }

    /// <summary>
    /// Has no initialization check; a failing client call is logged.
    /// </summary>
    public void HandleDisableAudioEffectsSettingChanged()
    {
        try
        {
            AfvNative.SetEnableOutputEffects(mAfvHandle, !mGeneralSettings.DisableAudioEffects);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error toggling audio effects");
        }
    }

    /// <summary>
    /// Rebuilds the sets from the saved profile. A primary is made for the last-used position if
    /// the primary facility has it, then a secondary for each saved position id the ARTCC still
    /// resolves. Unresolved ids are removed after the loop, because removing them inside the
    /// foreach would change the collection being enumerated.
    /// </summary>
    private void PopulateTransceiverSetsFromProfile()
    {
        // Find primary
        if (CurrentSession.Profile.LastUsedPositionId is not null)
        {
            var position = CurrentSession.PrimaryFacility.Positions.Find(p =>
                p.Id == CurrentSession.Profile.LastUsedPositionId);

            if (position is not null)
            {
                var primaryTransceiverSet =
                    CreatePrimaryTransceiverSet(CurrentSession.PrimaryFacility.Id, position);
                AddTransceiverSet(primaryTransceiverSet);
            }
        }

        // Find secondaries
        var toRemove = new List<string>();

        foreach (var secondaryId in CurrentSession.Profile.SecondaryVoiceSwitchPositionIds)
        {
            // The first item is used as the facility id and the second as the position; both must
            // be present for a set to be made.
            var positionSpec = CurrentSession.Artcc.FindPosition(secondaryId);

            if (positionSpec is { Item1: not null, Item2: not null })
            {
                // Don't create it if one already exists for this frequency, i.e. E_CTR/L_CTR
                if (TransceiverSets.Exists(t => !t.IsExtension && t.Frequency == positionSpec.Value.Item2!.Frequency))
                {
                    continue;
                }

                var transceiverSet = CreateSecondaryTransceiverSet(positionSpec.Value.Item1, positionSpec.Value.Item2);
                AddTransceiverSet(transceiverSet);
                continue;
            }

            // Not found
            toRemove.Add(secondaryId);
        }

        // Clean any missing position IDs
        foreach (var id in toRemove)
        {
            CurrentSession.Profile.SecondaryVoiceSwitchPositionIds.Remove(id);
        }
    }

    /// <summary>
    /// Keeps the single-primary rule by throwing when a primary exists. It uses the position's
    /// assigned transceivers and falls back to synthetic ones at the visibility centers; exceptions
    /// from that path propagate.
    /// </summary>
    private TransceiverSet CreatePrimaryTransceiverSet(string facilityId, Position position)
    {
        if (GetPrimaryTransceiverSet() is not null)
        {
            throw new ApplicationException($"Tried to create primary transceiver set for position {position.Id} when a primary set already exists");
        }
        
        // Falls back only when no listed transceiver id matched one in the ARTCC.
        var transceivers = GetTransceivers(position);

        if (transceivers.Count == 0)
        {
            transceivers = CreateTransceiversFromVisibilityCenters(facilityId, position);
        }

        return new TransceiverSet(TransceiverSetType.Primary, facilityId, position, transceivers);
    }

    /// <summary>
    /// Removes the primary and every extension set, since extension sets only add transceivers to
    /// the primary. Deletions are published for the extensions first and the primary last. If the
    /// old position is among the profile's secondary ids and no other set uses its frequency, it is
    /// added back as a secondary. The client's frequencies are not touched here.
    /// </summary>
    private void DeletePrimaryTransceiverSet()
    {
        var set = GetPrimaryTransceiverSet();
        if (set == null) return;
        
        TransceiverSets.Remove(set);
        
        // Delete extension sets as well
        TransceiverSets
            .Where(t => t.IsExtension)
            .ToList()
            .ForEach(t =>
            {
                TransceiverSets.Remove(t);
                EventBus.Publish(this, new TransceiverSetDeleted(t));
            });
            
        EventBus.Publish(this, new TransceiverSetDeleted(set));

        // Add a secondary transceiver set for the old position to return to one-way
        if (CurrentSession.Profile.SecondaryVoiceSwitchPositionIds.Contains(set.Position.Id)
            && !TransceiverSets.Exists(t => !t.IsExtension && t.Frequency == set.Position.Frequency))
        {
            AddTransceiverSet(CreateSecondaryTransceiverSet(set.FacilityId, set.Position));
        }
    }

    /// <summary>
    /// Delete any secondary transceivers sets that match the primary set, if one exists; used to avoid duplicate frequency
    /// listen/transmit
    /// </summary>
    private void DeleteRedundantSecondaryTransceiverSets()
    {
        // Find primary
        var primaryTransceiverSet = GetPrimaryTransceiverSet();
        if (primaryTransceiverSet == null) return;

        // Find matches
        TransceiverSets
            .Where(t => t.IsSecondary && t.Frequency == primaryTransceiverSet.Frequency)
            .ToList()
            .ForEach(t =>
            {
                // A removed secondary also loses its client frequency when it was receiving while
                // connected.
                TransceiverSets.Remove(t);
                EventBus.Publish(this, new TransceiverSetDeleted(t));
                
                // Remove this frequency from the voice server if needed
                if (IsVoiceConnected && t.IsReceiveEnabled)
                {
                    RemoveFrequency(t.Frequency);
                }
            });
    }

    /// <summary>
    /// Keeps the ARTCC list order rather than the order of position.TransceiverIds, and ids without
    /// a match are skipped.
    /// </summary>
    private List<Transceiver> GetTransceivers(Position position)
    {
        return CurrentSession.Artcc.Transceivers.Where(t => position.TransceiverIds.Contains(t.Id)).ToList();
    }

    /// <summary>
    /// Makes one transceiver per visibility center, each named Auto with a fresh GUID id and equal
    /// MSL and AGL height. Ids are new on every call, so sets built from the same centers never
    /// share an id.
    /// </summary>
    private List<Transceiver> CreateTransceiversFromVisibilityCenters(string facilityId, Position position)
    {
        // A facility the ARTCC does not know throws before any center is looked up.
        var facility = CurrentSession.Artcc.FindFacility(facilityId);
        if (facility is null)
        {
            throw new ApplicationException($"Facility not found within ARTCC: {facilityId}");
        }

        var visibilityCenters = GetVisibilityCenters(facility, position);
        var height = GetTransceiverHeightByCallsign(position.Callsign);

        return visibilityCenters.Select(v => new Transceiver
            {
                Id = Guid.NewGuid().ToString(),
                Name = "Auto",
                Location = v,
                HeightMslMeters = height,
                HeightAglMeters = height
            })
            .ToList();
    }

    /// <summary>
    /// The third part of GetPrefixInfixSuffix picks the height in meters: 30 for the first group,
    /// 6000 for the second, and 100 otherwise. For example, a third part of GND gives 30 and APP
    /// gives 100.
    /// </summary>
    private static int GetTransceiverHeightByCallsign(string callsign)
    {
        var primaryIdentifier = callsign.GetPrefixInfixSuffix().Item3;
        return primaryIdentifier switch
        {
            "DEL" or "RMP" or "GND" or "TWR" => 30,
            "TMU" or "FMP" or "CTR" or "FSS" or "RDO" or "FIS" => 6000,
            _ => 100
        };
    }

    /// <summary>
    /// Gets the visibility centers for a given facility and position.
    /// </summary>
    private List<GeoPoint> GetVisibilityCenters(Facility facility, Position position)
    {
        // Tests the whole callsign's suffix directly, independent of GetPrefixInfixSuffix.
        var isTowerPosition = position.Callsign.EndsWith("_TWR")
                              || position.Callsign.EndsWith("_GND")
                              || position.Callsign.EndsWith("_RMP")
                              || position.Callsign.EndsWith("_DEL");

        var isPrimaryAirportForFacility = facility.Type is FacilityType.Tower or FacilityType.Atct or FacilityType.NonAtct;

        // Only one branch fills the result; the others throw ApplicationException, which
        // propagates to the create method's caller.
        var centers = new List<GeoPoint>();

        // If this is the primary facility's TWR, GND, RMP, or DEL position, then use the primary airport as the center
        // Per the rule from the spec about towers that host multiple facilities
        // This differs from the spec a bit as the airport is determined by the facility type not its ID position
        if (isTowerPosition && isPrimaryAirportForFacility)
        {
            centers.Add(GetAirportLocation(facility.Id));
        }
        // If the position is assigned to a STARS area, use the visibility center for that area
        else if (position.StarsConfiguration is not null)
        {
            // Each missing link from facility to radar facility, STARS configuration, area and
            // visibility center throws an exception naming that gap.
            var radarFacility = CurrentSession.Artcc.DetermineRadarFacility(facility);
            if (radarFacility is null)
            {
                throw new ApplicationException(
                    $"Facility {facility.Id} has no parent radar facility.");
            }
            if (radarFacility.StarsConfiguration is null)
            {
                throw new ApplicationException(
                    $"TRACON facility {radarFacility.Id} has no STARS configuration.");
            }

            var area = radarFacility.StarsConfiguration.Areas
                .FirstOrDefault(a => a.Id == position.StarsConfiguration.AreaId);

            if (area is null)
            {
                throw new ApplicationException(
                    $"Area {position.StarsConfiguration.AreaId} not found within TRACON facility {radarFacility.Id}.");
            }

            if (area.VisibilityCenter is null)
            {
                throw new ApplicationException(
                    $"Area {position.StarsConfiguration.AreaId} within TRACON facility {radarFacility.Id} has no visibility center set.");
            }

            centers.Add(area.VisibilityCenter);
        }
        else
        {
            switch (facility.Type)
            {
                // If this is an ARTCC, return the ARTCC visibility center
                case FacilityType.Artcc:
                    // Returns the ARTCC's own list rather than a new one.
                    centers = CurrentSession.Artcc.VisibilityCenters;
                    break;
                // If this is a TRACON, return the visibility center of each area
                case FacilityType.Tracon:
                    if (facility.StarsConfiguration is null)
                    {
                        throw new ApplicationException(
                            $"TRACON facility {facility.Id} has no STARS configuration.");
                    }
                    
                    // Areas without a center are skipped, and the method throws when none are
                    // left.
                    centers = facility.StarsConfiguration.Areas
                        .Where(a => a.VisibilityCenter is not null)
                        .Select(a => a.VisibilityCenter!)
                        .Distinct()
                        .ToList();

                    if (centers.Count == 0)
                    {
                        throw new ApplicationException(
                            $"TRACON facility {facility.Id} has no visibility centers set.");
                    }

                    break;
                // If this is a tower, return the visibility center if one is set, falling back on the airport location
                case FacilityType.Tower or FacilityType.Atct:
                    if (facility.StarsConfiguration is null)
                    {
                        throw new ApplicationException(
                            $"{facility.Type} facility {facility.Id} has no STARS configuration.");
                    }

                    // An area without its own center contributes the airport location, so the list
                    // is empty only when there are no areas. Example: areas [c1, none, c1] give
                    // [c1, airport] when the two c1 entries compare equal under GeoPoint's
                    // equality.
                    centers = facility.StarsConfiguration.Areas
                        .Select(a => a.VisibilityCenter ?? GetAirportLocation(facility.Id))
                        .Distinct()
                        .ToList();

                    if (centers.Count == 0)
                    {
                        throw new ApplicationException(
                            $"{facility.Type} facility {facility.Id} has no visibility centers set.");
                    }

                    break;
                // Return the center for a NON_ATCT
                case FacilityType.NonAtct:
                    centers.Add(GetAirportLocation(facility.Id));
                    break;
                default:
                    throw new ApplicationException($"Unsupported facility type: {facility.Type}.");
            }
        }

        return centers;
    }

    /// <summary>
    /// A missing airport throws, which turns a navigation data gap into a failed set creation.
    /// </summary>
    private GeoPoint GetAirportLocation(string airportId)
    {
        var airport = mNavDataRepository.GetAirport(airportId);
        if (airport is null)
        {
            throw new ApplicationException($"Airport {airportId} not found in navigation data.");
        }

        return airport.Location;
    }

    /// <summary>
    /// Registers the frequency and then its transceivers. A primary uses its own transceivers plus
    /// every extension set's, with duplicate ids removed. Routing and headset gain are set here,
    /// and SyncTransceiverSetState, the only caller, overwrites them right afterwards with the
    /// set's actual routing and gain.
    /// </summary>
    private void AddFrequency(TransceiverSet transceiverSet)
    {
        try
        {
            // Add the frequency itself
            AfvNative.AddFrequency(mAfvHandle, (uint)transceiverSet.Frequency,
                ""); // no need to specify callsign, since voice_server does not support the concept

            // Get transceivers, gathering from extended primaries if this is a primary set
            IEnumerable<Transceiver> transceivers = transceiverSet.Transceivers;
            if (transceiverSet.IsPrimary)
            {
                transceivers = transceivers
                    .Concat(TransceiverSets
                        .Where(t => t.IsExtension)
                        .SelectMany(t => t.Transceivers))
                    .DistinctBy(t => t.Id);
            }

            // The array length is passed separately alongside the array.
            var afvTransceivers = CreateAfvTransceivers(transceivers);
            AfvNative.SetTransceivers(mAfvHandle, (uint)transceiverSet.Frequency, afvTransceivers.Length,
                afvTransceivers);
            AfvNative.SetOnHeadset(mAfvHandle, (uint)transceiverSet.Frequency, !transceiverSet.IsOnSpeaker);
            AfvNative.SetRadioGain(mAfvHandle, (uint)transceiverSet.Frequency,
                mGeneralSettings.HeadsetGainPercent / 100.0f);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error adding frequency");
        }
    }

    /// <summary>
    /// Also drops the frequency's transmit history. If the client call throws, the history stays.
    /// </summary>
    private void RemoveFrequency(int frequency)
    {
        try
        {
            AfvNative.RemoveFrequency(mAfvHandle, (uint)frequency);
            StationTransmitHistory.Remove(frequency);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error removing frequency");
        }
    }
    
    /// <summary>
    /// When a new extension frequency is added or removed, we need to update the primary transceivers to match across all
    /// transceiver sets.
    /// </summary>
    private void UpdatePrimaryFrequencyTransceivers()
    {
        var primarySet = GetPrimaryTransceiverSet();
        // The throw sits outside the try, so it reaches the caller: ExtendPrimaryFrequency catches
        // it, but the extension path of DeleteTransceiverSet does not.
        if (primarySet is null) throw new ApplicationException("Tried to update primary frequency transceivers but no primary frequency transceiver set was found.");
        
        // Same merge as in AddFrequency, so the primary frequency always carries its own
        // transceivers plus every extension's, without duplicate ids.
        var transceivers = primarySet.Transceivers
            .Concat(TransceiverSets
                .Where(t => t.IsExtension)
                .SelectMany(t => t.Transceivers))
            .DistinctBy(t => t.Id);
        var afvTransceivers = CreateAfvTransceivers(transceivers);
        
        try
        {
            AfvNative.SetTransceivers(mAfvHandle, (uint)primarySet.Frequency, afvTransceivers.Length, afvTransceivers);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error updating primary frequency transceivers");
        }
    }

    private static AfvNative.StationTransceiver[] CreateAfvTransceivers(IEnumerable<Transceiver> transceivers)
    {
        return transceivers.Select(CreateAfvTransceiver).ToArray();
    }

    /// <summary>
    /// Copies field by field into the client's transceiver layout, with location in degrees and
    /// heights in meters.
    /// </summary>
    private static AfvNative.StationTransceiver CreateAfvTransceiver(Transceiver transceiver)
    {
        return new AfvNative.StationTransceiver
        {
            Id = transceiver.Id,
            Name = transceiver.Name,
            LatDeg = transceiver.Location.Lat,
            LonDeg = transceiver.Location.Lon,
            HeightMslM = transceiver.HeightMslMeters,
            HeightAglM = transceiver.HeightAglMeters
        };
    }

    /// <summary>
    /// Adds an extension set and, when connected, re-sends the primary frequency's transceivers. No
    /// SendFrequencies call is needed because extension sets appear in neither list. A duplicate
    /// position or a position without transceivers is logged, not thrown.
    /// </summary>
    public void ExtendPrimaryFrequency(string facilityId, Position position)
    {
        try
        {
            AddTransceiverSet(CreateExtensionTransceiverSet(facilityId, position));

            if (IsVoiceConnected)
            {
                UpdatePrimaryFrequencyTransceivers();
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error extending primary frequency");
        }
    }

    /// <summary>
    /// There is no try here, so the exception for an occupied frequency reaches the caller and the
    /// profile is left unchanged. The position id is stored only once.
    /// </summary>
    public void AddSecondaryFrequency(string facilityId, Position position)
    {
        AddTransceiverSet(CreateSecondaryTransceiverSet(facilityId, position));

        // Track it in the profile
        if (!CurrentSession.Profile.SecondaryVoiceSwitchPositionIds.Contains(position.Id))
        {
            CurrentSession.Profile.SecondaryVoiceSwitchPositionIds.Add(position.Id);
        }
    }

    /// <summary>
    /// Rejects a frequency already used by a primary or secondary set, which keeps a single
    /// non-extension set per frequency among secondaries. Without assigned transceivers, it falls
    /// back to visibility centers.
    /// </summary>
    private TransceiverSet CreateSecondaryTransceiverSet(string facilityId, Position position)
    {
        // Initial checks
        if (TransceiverSets.Exists(t => !t.IsExtension && t.Frequency == position.Frequency))
        {
            throw new ApplicationException($"Tried to add secondary transceiver set for position {position.Id} when one already exists for the same frequency");
        }

        var transceivers = GetTransceivers(position);

        if (transceivers.Count == 0)
        {
            // Create from visibility centers
            transceivers = CreateTransceiversFromVisibilityCenters(facilityId, position);
        }

        return new TransceiverSet(TransceiverSetType.Secondary, facilityId, position, transceivers);
    }

    /// <summary>
    /// Allows one extension per position and requires real assigned transceivers, with no
    /// visibility-center fallback.
    /// </summary>
    private TransceiverSet CreateExtensionTransceiverSet(string facilityId, Position position)
    {
        // Initial checks
        if (TransceiverSets.Exists(t => t.IsExtension && t.Position.Id == position.Id))
        {
            throw new ApplicationException($"Tried to add extension transceiver set for position {position.Id} when one already exists for that position.");
        }
        
        var transceivers = GetTransceivers(position);

        if (transceivers.Count == 0)
        {
            throw new ApplicationException($"Unable to extend primary frequency using position {position.Id} since it has no transceivers assigned.");
        }

        return new TransceiverSet(TransceiverSetType.Extension, facilityId, position, transceivers);
    }

    /// <summary>
    /// Only changes the list and announces it; callers sync the client and send frequencies
    /// themselves.
    /// </summary>
    private void AddTransceiverSet(TransceiverSet transceiverSet)
    {
        TransceiverSets.Add(transceiverSet);
        EventBus.Publish(this, new TransceiverSetAdded(transceiverSet));
    }

    /// <summary>
    /// A primary set is never deleted here; the request is only logged. An extension only changes
    /// the primary frequency's transceivers. A secondary is also removed from the profile and the
    /// client, and frequencies are re-sent before the deletion is published.
    /// </summary>
    public async Task DeleteTransceiverSet(TransceiverSet transceiverSet)
    {
        switch (transceiverSet.Type)
        {
            case TransceiverSetType.Primary:
                Serilog.Log.Error("Tried to delete primary transceiver set");
                break;

            case TransceiverSetType.Extension:
                if (!TransceiverSets.Contains(transceiverSet))
                {
                    Serilog.Log.Error("Tried to delete extension transceiver set that was not found");
                    return;
                }

                // No SendFrequencies is needed because extension sets are in neither list.
                TransceiverSets.Remove(transceiverSet);

                if (IsVoiceConnected)
                {
                    UpdatePrimaryFrequencyTransceivers();
                }

                EventBus.Publish(this, new TransceiverSetDeleted(transceiverSet));
                break;

            case TransceiverSetType.Secondary:
                if (!TransceiverSets.Contains(transceiverSet))
                {
                    Serilog.Log.Error("Tried to delete transceiver set that was not found");
                    return;
                }

                TransceiverSets.Remove(transceiverSet);
                CurrentSession.Profile.SecondaryVoiceSwitchPositionIds.Remove(transceiverSet.Position.Id);

                if (IsVoiceConnected && transceiverSet.IsReceiveEnabled)
                {
                    RemoveFrequency(transceiverSet.Frequency);
                }

                await SendFrequencies();
                EventBus.Publish(this, new TransceiverSetDeleted(transceiverSet));
                break;
        }
    }

    /// <summary>
    /// Refuses extension sets and requires a started and active server session. Turning transmit
    /// off also clears transmitting. Turning it on forces receive on and marks the set transmitting
    /// if PTT is already held while connected.
    /// </summary>
    public async Task ToggleTransmitEnabled(TransceiverSet transceiverSet)
    {
        if (transceiverSet.IsExtension)
        {
            Serilog.Log.Error("Tried to toggle transmit on an extension transceiver set");
            return;
        }
        
        if (!CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Not connected.");
            return;
        }

        if (!CurrentSession.IsServerSessionActive)
        {
            Serilog.Log.Error("Session is not active.");
            return;
        }

        if (transceiverSet.IsTransmitEnabled)
        {
            transceiverSet.IsTransmitEnabled = false;
            transceiverSet.IsTransmitting = false;
        }
        else
        {
            transceiverSet.IsTransmitEnabled = true;

            if (mIsPttDown && IsVoiceConnected)
            {
                transceiverSet.IsTransmitting = true;
            }
            
            transceiverSet.IsReceiveEnabled = true;
        }

        if (IsVoiceConnected)
        {
            SyncTransceiverSetState(transceiverSet);
        }

        EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));
        await SendFrequencies();
    }

    /// <summary>
    /// Refuses extension sets and needs a started server session. Disabling clears every flag, so
    /// the sync below removes the frequency from the client. Enabling sets only receive.
    /// </summary>
    public async Task ToggleReceiveEnabled(TransceiverSet transceiverSet)
    {
        if (transceiverSet.IsExtension)
        {
            Serilog.Log.Error("Tried to toggle receive on an extension transceiver set");
            return;
        }
        
        if (!CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Not connected.");
            return;
        }

        // Disable
        if (transceiverSet.IsReceiveEnabled)
        {
            transceiverSet.IsReceiveEnabled = false;
            transceiverSet.IsReceiving = false;
            transceiverSet.IsTransmitEnabled = false;
            transceiverSet.IsTransmitting = false;
            transceiverSet.IsOnSpeaker = false;
            transceiverSet.IsCrossCoupled = false;
            transceiverSet.IsCrossCoupledAcross = false;
        }
        // Enable
        else
        {
            transceiverSet.IsReceiveEnabled = true;
        }
        
        if (IsVoiceConnected)
        {
            SyncTransceiverSetState(transceiverSet);
        }
        
        EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));

        await SendFrequencies();
    }

    /// <summary>
    /// Flips the speaker routing. Moving a set to the speaker also turns receive on, and
    /// frequencies are re-sent only when that happened; moving it back to the headset leaves
    /// receive unchanged.
    /// </summary>
    public async Task ToggleOnSpeaker(TransceiverSet transceiverSet)
    {
        if (transceiverSet.IsExtension)
        {
            Serilog.Log.Error("Tried to toggle output device on an extension transceiver set");
            return;
        }
        
        if (!CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Not connected.");
            return;
        }

        transceiverSet.IsOnSpeaker = !transceiverSet.IsOnSpeaker;
        
        var updated = false;
        if (transceiverSet.IsOnSpeaker && !transceiverSet.IsReceiveEnabled)
        {
            transceiverSet.IsReceiveEnabled = true;
            updated = true;
        }
        
        if (IsVoiceConnected)
        {
            SyncTransceiverSetState(transceiverSet);
        }
        
        EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));
        if (updated)
        {
            await SendFrequencies();
        }
    }

    /// <summary>
    /// This control cycles between off and one-way coupling: off becomes one-way, and both one-way
    /// and two-way become off. Only turning it on can force receive on and trigger a send.
    /// </summary>
    public async Task ToggleCrossCouple(TransceiverSet transceiverSet)
    {
        if (transceiverSet.IsExtension)
        {
            Serilog.Log.Error("Tried to toggle cross couple on an extension transceiver set");
            return;
        }
        
        if (!CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Not connected.");
            return;
        }

        var updated = false;

        // <-> -> Off
        if (transceiverSet.IsCrossCoupledAcross)
        {
            transceiverSet.IsCrossCoupled = false;
            transceiverSet.IsCrossCoupledAcross = false;
        }
        // <-- -> Off
        else if (transceiverSet.IsCrossCoupled)
        {
            transceiverSet.IsCrossCoupled = false;
        }
        // Off -> <--
        else
        {
            transceiverSet.IsCrossCoupled = true;
            
            if (!transceiverSet.IsReceiveEnabled)
            {
                transceiverSet.IsReceiveEnabled = true;
                updated = true;
            }
        }

        if (IsVoiceConnected)
        {
            SyncTransceiverSetState(transceiverSet);
        }
        
        EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));
        if (updated)
        {
            await SendFrequencies();
        }
    }

    /// <summary>
    /// Receive is forced on first in every case. The cycle is off to two-way, one-way to two-way,
    /// and two-way back to one-way, so this control never returns a set to off.
    /// </summary>
    public async Task ToggleCrossCoupleAcross(TransceiverSet transceiverSet)
    {
        if (transceiverSet.IsExtension)
        {
            Serilog.Log.Error("Tried to toggle cross couple across on an extension transceiver set");
            return;
        }
        
        if (!CurrentSession.IsServerSessionStarted)
        {
            Serilog.Log.Error("Not connected.");
            return;
        }

        var updated = false;

        if (!transceiverSet.IsReceiveEnabled)
        {
            transceiverSet.IsReceiveEnabled = true;
            updated = true;
        }

        // <-> -> <--
        if (transceiverSet.IsCrossCoupledAcross)
        {
            transceiverSet.IsCrossCoupledAcross = false;
            transceiverSet.IsCrossCoupled = true;

        }
        // <-- -> <->
        else if (transceiverSet.IsCrossCoupled)
        {
            transceiverSet.IsCrossCoupledAcross = true;

        }
        // Off -> <->
        else
        {
            transceiverSet.IsCrossCoupled = true;
            transceiverSet.IsCrossCoupledAcross = true;
        }

        if (IsVoiceConnected)
        {
            SyncTransceiverSetState(transceiverSet);
        }

        EventBus.Publish(this, new TransceiverSetStateChanged(transceiverSet));
        if (updated)
        {
            await SendFrequencies();
        }
    }

    /// <summary>
    /// Compares the set with the client: active without receive means remove and stop; inactive
    /// without receive means do nothing; inactive with receive means add and then apply; active
    /// with receive means apply only. The gain uses the speaker or headset percent depending on
    /// routing, so a SpeakerGainPercent of 60 sends 0.6.
    /// </summary>
    private void SyncTransceiverSetState(TransceiverSet transceiverSet)
    {
        try
        {
            // Remove frequency if we shouldn't be listening anymore
            if (AfvNative.IsFrequencyActive(mAfvHandle, (uint)transceiverSet.Frequency) &&
                !transceiverSet.IsReceiveEnabled)
            {
                RemoveFrequency(transceiverSet.Frequency);
                return;
            }

            // Don't do anything if we don't have anything to do
            if (!AfvNative.IsFrequencyActive(mAfvHandle, (uint)transceiverSet.Frequency) &&
                !transceiverSet.IsReceiveEnabled)
            {
                return;
            }

            // Add frequency if we are listening now
            if (!AfvNative.IsFrequencyActive(mAfvHandle, (uint)transceiverSet.Frequency) &&
                transceiverSet.IsReceiveEnabled)
            {
                AddFrequency(transceiverSet);
            }

            // Set state
            AfvNative.SetTx(mAfvHandle, (uint)transceiverSet.Frequency, transceiverSet.IsTransmitEnabled);
            AfvNative.SetOnHeadset(mAfvHandle, (uint)transceiverSet.Frequency, !transceiverSet.IsOnSpeaker);
            AfvNative.SetRadioGain(mAfvHandle, (uint)transceiverSet.Frequency,
                (transceiverSet.IsOnSpeaker ? mGeneralSettings.SpeakerGainPercent : mGeneralSettings.HeadsetGainPercent) /
                100.0f);
            AfvNative.SetCrossCoupleAcross(mAfvHandle, (uint)transceiverSet.Frequency,
                transceiverSet.IsCrossCoupledAcross);
            // Coupling is sent after routing and gain, with the across flag before the one-way
            // flag.
            AfvNative.SetXc(mAfvHandle, (uint)transceiverSet.Frequency, transceiverSet.IsCrossCoupled);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error synchronizing transceiver set state");
        }
    }

    /// <summary>
    /// Returns the first Primary set, or null when there is none.
    /// </summary>
    private TransceiverSet? GetPrimaryTransceiverSet()
    {
        return TransceiverSets.Find(t => t.IsPrimary);
    }

    /// <summary>
    /// Only unregisters from EventBus. The client handle is not destroyed here; ShutDown does that
    /// when the client session ends. mIsDisposed makes repeat calls do nothing.
    /// </summary>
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
