/*
 * Backs a general settings dialog for PTT bindings, font sizes, Discord integration and audio
 * devices, gains and effects. Changes are written into a shared GeneralSettings object, and the
 * affected service (Discord RPC, PTT manager, voice manager or the event bus) is told about each
 * one. PTT capture runs as a scan: SetPtt starts it, then key or joystick input is confirmed
 * through a dialog, saved and the scan stopped. The closing command stops any open scan and the
 * meter timer, then saves the settings to storage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Serilog;
using Quamerio.Nas.Crc.Events;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Commands;
using Quamerio.Nas.Crc.Voice;
using System.ComponentModel;
using Avalonia.Threading;

namespace Quamerio.Nas.Crc.Ui.Dialogs;

public class GeneralSettingsViewModel : INotifyPropertyChanged
{
    private const string START_MIC_TEST_BTN_LABEL = "Start Microphone Test";
    private const string STOP_MIC_TEST_BTN_LABEL = "Stop Microphone Test";
    
    /// <summary>
    /// Runs only during a microphone test; every 50 ms it pulls the input level into
    /// MicrophoneInputLevel on the UI dispatcher thread.
    /// </summary>
    private readonly DispatcherTimer mInputVuPollTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(50)
    };

    /// <summary>
    /// Inputs the user rejected during the current scan, so pressing the same key or button again
    /// does not prompt again. StartScanning clears it, so a rejection lasts only for one scan.
    /// </summary>
    private readonly List<PttConfiguration> mIgnoreList = [];
    private readonly DiscordRpc mDiscordRpc;
    private readonly IGlobalDialogService mGlobalDialogService;
    private readonly IPttManager mPttManager;
    private readonly IVoiceManager mVoiceManager;

    /// <summary>
    /// Set while the confirm dialog is open so that further key or joystick input arriving then is
    /// dropped instead of opening a second prompt.
    /// </summary>
    private bool mAwaitingPttAcceptance;
    /// <summary>
    /// The slot being scanned: 0 means PTT #1 and any other value is treated as PTT #2 by
    /// SaveNewPttConfiguration and UpdateView.
    /// </summary>
    private int mScanningPttIndex;
    /// <summary>
    /// True while device lists are rebuilt after an API change, so device-selected handlers save
    /// IDs without each notifying the voice manager.
    /// </summary>
    private bool mSuspendDeviceChangeNotifications;

    /// <summary>
    /// The audio API selection is restored before PopulateAudioDevices runs, so the device lists
    /// come from the saved API. If the saved name matches no API, SelectedAudioApi stays null.
    /// </summary>
    public GeneralSettingsViewModel(
        DiscordRpc discordRpc,
        GeneralSettings generalSettings,
        IGlobalDialogService globalDialogService,
        IPttManager pttManager,
        IVoiceManager voiceManager)
    {
        mDiscordRpc = discordRpc;
        GeneralSettings = generalSettings;
        mGlobalDialogService = globalDialogService;
        mPttManager = pttManager;
        mVoiceManager = voiceManager;

        // Wire up the poll timer for input vu metering
        mInputVuPollTimer.Tick += InputVuPollTimer_Tick;

        // Load up settings
        ControllerListFontSize = GeneralSettings.ControllerListFontSize;
        MessagesAreaFontSize = GeneralSettings.MessagesAreaFontSize;
        CurrentPtt0Label = GeneralSettings.Ptt0Configuration.ToString();
        CurrentPtt1Label = GeneralSettings.Ptt1Configuration.ToString();

        // Populate audio APIs
        var apis = mVoiceManager.GetAudioApis();
        foreach (var api in apis)
        {
            AudioApis.Add(api);
        }

        // Select the previously saved audio API if available
        if (GeneralSettings.AudioApiName != null)
        {
            var savedApi = AudioApis.FirstOrDefault(api => api.Name == GeneralSettings.AudioApiName);
            if (savedApi != null)
            {
                SelectedAudioApi = savedApi;
            }
        }

        // Populate audio devices for the currently selected API
        PopulateAudioDevices();

        // Load up gain settings
        HeadsetGainPercent = GeneralSettings.HeadsetGainPercent;
        HeadsetGainLabel = $"{GeneralSettings.HeadsetGainPercent}%";
        SpeakerGainPercent = GeneralSettings.SpeakerGainPercent;
        SpeakerGainLabel = $"{GeneralSettings.SpeakerGainPercent}%";

        // Wire up commands
        SetPttCommand = new RelayCommand<string>(index => SetPtt(int.Parse(index!)), _ => !ScanningPtt);
        // The command parameter is the slot as text and must parse as an int; CanClearPtt accepts
        // only "0" or "1" and throws for other slots.
        ClearPttCommand = new RelayCommand<string>(index => ClearPtt(int.Parse(index!)),
            index => CanClearPtt(int.Parse(index!)));
        CancelPttCommand = new RelayCommand(CancelPtt);
        HandleAudioApiSelectedCommand = new RelayCommand(HandleAudioApiSelected);
        HandleMicrophoneDeviceSelectedCommand = new RelayCommand(HandleMicrophoneDeviceSelected);
        HandleHeadsetDeviceSelectedCommand = new RelayCommand(HandleHeadsetDeviceSelected);
        HandleSpeakerDeviceSelectedCommand = new RelayCommand(HandleSpeakerDeviceSelected);
        HandleHeadsetGainChangedCommand = new RelayCommand(HandleHeadsetGainChanged);
        HandleSpeakerGainChangedCommand = new RelayCommand(HandleSpeakerGainChanged);
        ToggleMicrophoneTestCommand = new RelayCommand(ToggleMicrophoneTest);
        HandleClosingCommand = new RelayCommand(HandleClosing);

        // Register for game controller input
        EventBus.Register(this);
    }

    // General
    public GeneralSettings GeneralSettings { get; }

    public bool EnableDiscordIntegration
    {
        get => GeneralSettings.EnableDiscordIntegration;
        set
        {
            // The write and the Discord notification happen only on a real change, so setting the
            // same value again does nothing.
            if (value != GeneralSettings.EnableDiscordIntegration)
            {
                GeneralSettings.EnableDiscordIntegration = value;
                mDiscordRpc.HandleIntegrationSettingChanged();
            }
        }
    }

    // PTT
    public bool ScanningPtt { get; private set; }

    /// <summary>
    /// Exactly one of ScanningPtt0 and ScanningPtt1 is true while ScanningPtt is true; all three
    /// are false otherwise.
    /// </summary>
    public bool ScanningPtt0 { get; private set; }

    public bool ScanningPtt1 { get; private set; }

    public string CurrentPtt0Label { get; private set; }

    public string CurrentPtt1Label { get; private set; }

    public IRelayCommand<string> SetPttCommand { get; }

    public IRelayCommand<string> ClearPttCommand { get; }

    public IRelayCommand CancelPttCommand { get; }

    // Display
    
    public ObservableCollection<int> FontSizes { get; } =
    [
        6, 7, 8, 9, 10,
        11, 12, 13, 14, 15,
        16, 17, 18, 19, 20,
        21, 22, 23, 24, 25,
        26, 27, 28, 29, 30,
        31, 32
    ];

    /// <summary>
    /// Picked from FontSizes, the 27 values 6 through 32. OnControllerListFontSizeChanged copies
    /// the value to settings and publishes the change.
    /// </summary>
    public int ControllerListFontSize { get; set; }

    public int MessagesAreaFontSize { get; set; }

    // Voice / Audio

    public ObservableCollection<AudioApi> AudioApis { get; } = [];
    public AudioApi? SelectedAudioApi { get; set; }
    public ObservableCollection<AudioDevice> MicrophoneDevices { get; } = [];
    public AudioDevice? SelectedMicrophoneDevice { get; set; }
    public ObservableCollection<AudioDevice> OutputDevices { get; } = [];
    public AudioDevice? SelectedHeadsetDevice { get; set; }
    public AudioDevice? SelectedSpeakerDevice { get; set; }
    public int HeadsetGainPercent { get; set; }
    public string? HeadsetGainLabel { get; private set; }
    public int SpeakerGainPercent { get; set; }
    public string? SpeakerGainLabel { get; private set; }
    public double MicrophoneInputLevel { get; private set; }
    /// <summary>
    /// Like EnableDiscordIntegration, the voice manager is notified only when the value actually
    /// changes.
    /// </summary>
    public bool DisableAudioEffects
    {
        get => GeneralSettings.DisableAudioEffects;
        set
        {
            if (value != GeneralSettings.DisableAudioEffects)
            {
                GeneralSettings.DisableAudioEffects = value;
                mVoiceManager.HandleDisableAudioEffectsSettingChanged();
            }
        }
    }
    public string ToggleMicrophoneTestButtonLabel { get; private set; } = START_MIC_TEST_BTN_LABEL;
    
    // Commands
    public IRelayCommand HandleAudioApiSelectedCommand { get; }
    public IRelayCommand HandleMicrophoneDeviceSelectedCommand { get; }
    public IRelayCommand HandleHeadsetDeviceSelectedCommand { get; }
    public IRelayCommand HandleSpeakerDeviceSelectedCommand { get; }
    public IRelayCommand HandleHeadsetGainChangedCommand { get; }
    public IRelayCommand HandleSpeakerGainChangedCommand { get; }
    public IRelayCommand ToggleMicrophoneTestCommand { get; }
    public IRelayCommand HandleClosingCommand { get; }

    /// <summary>
    /// Joystick counterpart of HandleKeyDown; the constructor's EventBus.Register(this) is how
    /// button presses reach it. Presses are ignored unless a scan is running, a prompt is not
    /// already open, and the button was not rejected earlier in this scan.
    /// </summary>
    public void HandleEvent(JoystickButtonPressed evt)
    {
        if (!ScanningPtt)
        {
            return;
        }

        if (mAwaitingPttAcceptance)
        {
            return;
        }

        var pttConfiguration = PttConfiguration.CreateJoystick(evt.JoystickName, evt.Button);
        if (mIgnoreList.Contains(pttConfiguration))
        {
            return;
        }

        // Accepting saves into the slot being scanned and ends the scan; declining keeps scanning
        // for another input.
        if (PromptToAcceptPtt(pttConfiguration))
        {
            SaveNewPttConfiguration(mScanningPttIndex, pttConfiguration);
            StopScanning();
        }
    }

    /// <summary>
    /// MicrophoneInputLevel holds the most recent reading only; nothing is averaged.
    /// </summary>
    private void InputVuPollTimer_Tick(object? sender, EventArgs e)
    {
        MicrophoneInputLevel = mVoiceManager.GetInputVu();
    }

    /// <summary>
    /// Saves the new size, then publishes so listeners can reread it from the settings.
    /// </summary>
    private void OnControllerListFontSizeChanged()
    {
        GeneralSettings.ControllerListFontSize = ControllerListFontSize;
        EventBus.Publish(this, ControllerListSettingsChanged.Instance);
    }

    private void OnMessagesAreaFontSizeChanged()
    {
        GeneralSettings.MessagesAreaFontSize = MessagesAreaFontSize;
        EventBus.Publish(this, MessagesAreaSettingsChanged.Instance);
    }
    
    /// <summary>
    /// Returns whether the key was consumed. Only when no scan is running does it return false;
    /// during a scan every key returns true, including ignored ones and keys pressed while the
    /// prompt is open, so they do not reach other handlers.
    /// </summary>
    public bool HandleKeyDown(int key)
    {
        if (!ScanningPtt)
        {
            return false;
        }

        // Keys are swallowed while the confirm dialog is up so they neither open a second prompt
        // nor leak to the window.
        if (mAwaitingPttAcceptance)
        {
            return true;
        }

        var pttConfiguration = PttConfiguration.CreateKeyboard(key);
        if (mIgnoreList.Contains(pttConfiguration))
        {
            return true;
        }

        if (PromptToAcceptPtt(pttConfiguration))
        {
            SaveNewPttConfiguration(mScanningPttIndex, pttConfiguration);
            StopScanning();
        }

        return true;
    }

    private void SetPtt(int index)
    {
        if (ScanningPtt)
        {
            return;
        }

        StartScanning(index);
    }

    /// <summary>
    /// The PTT manager is told first, then the scan flags are set and the ignore list reset.
    /// UpdateView then shows "Scanning..." in the chosen slot and disables SetPttCommand.
    /// </summary>
    private void StartScanning(int index)
    {
        mPttManager.HandlePttAssignmentStarted(index);
        
        mScanningPttIndex = index;
        ScanningPtt = true;
        if (mScanningPttIndex == 0)
        {
            ScanningPtt0 = true;
            ScanningPtt1 = false;
        }
        else
        {
            ScanningPtt0 = false;
            ScanningPtt1 = true;
        }

        mIgnoreList.Clear();
        
        UpdateView();
    }

    /// <summary>
    /// Labels and command states are refreshed before the PTT manager is told assignment has
    /// stopped.
    /// </summary>
    private void StopScanning()
    {
        ScanningPtt = false;
        ScanningPtt0 = false;
        ScanningPtt1 = false;

        UpdateView();
        
        mPttManager.HandlePttAssignmentStopped();
    }

    /// <summary>
    /// The flag is raised around Confirm so input arriving before it returns is dropped. A rejected
    /// input goes on the ignore list. Example: declining key 65 for slot 0 means pressing 65 again
    /// is ignored until the next scan.
    /// </summary>
    private bool PromptToAcceptPtt(PttConfiguration pttConfiguration)
    {
        mAwaitingPttAcceptance = true;
        var accepted = mGlobalDialogService
            .Confirm($"Do you wish to use {pttConfiguration} as PTT #{mScanningPttIndex + 1}?");

        if (!accepted)
        {
            mIgnoreList.Add(pttConfiguration);
        }

        mAwaitingPttAcceptance = false;
        return accepted;
    }

    /// <summary>
    /// Index 0 writes Ptt0Configuration and any other index writes Ptt1Configuration. If the new
    /// value equals the stored one, nothing is written and the PTT manager gets no notification.
    /// </summary>
    private void SaveNewPttConfiguration(int index, PttConfiguration pttConfiguration)
    {
        if (index == 0)
        {
            if (pttConfiguration == GeneralSettings.Ptt0Configuration)
            {
                return;
            }

            GeneralSettings.Ptt0Configuration = pttConfiguration;
            mPttManager.HandlePttSettingsChanged(0);
        }
        else
        {
            if (pttConfiguration == GeneralSettings.Ptt1Configuration)
            {
                return;
            }

            GeneralSettings.Ptt1Configuration = pttConfiguration;
            mPttManager.HandlePttSettingsChanged(1);
        }
    }

    /// <summary>
    /// While scanning, the slot being scanned reads "Scanning..." and the other shows its saved
    /// binding; otherwise both show saved bindings. CanExecute is refreshed because both PTT
    /// commands depend on scan state and stored bindings.
    /// </summary>
    private void UpdateView()
    {
        if (ScanningPtt)
        {
            if (mScanningPttIndex == 0)
            {
                CurrentPtt0Label = "Scanning...";
                CurrentPtt1Label = GeneralSettings.Ptt1Configuration.ToString();
            }
            else
            {
                CurrentPtt1Label = "Scanning...";
                CurrentPtt0Label = GeneralSettings.Ptt0Configuration.ToString();
            }
        }
        else
        {
            CurrentPtt0Label = GeneralSettings.Ptt0Configuration.ToString();
            CurrentPtt1Label = GeneralSettings.Ptt1Configuration.ToString();
        }
        
        SetPttCommand.NotifyCanExecuteChanged();
        ClearPttCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Clearing stores PttConfiguration.Empty, which CanClearPtt then sees and disables the clear
    /// command for that slot.
    /// </summary>
    private void ClearPtt(int index)
    {
        SaveNewPttConfiguration(index, PttConfiguration.Empty);
        UpdateView();
    }

    /// <summary>
    /// Enabled only when the slot holds a binding other than Empty; any index besides 0 or 1 throws
    /// ApplicationException.
    /// </summary>
    private bool CanClearPtt(int index)
    {
        return index switch
        {
            0 => GeneralSettings.Ptt0Configuration != PttConfiguration.Empty,
            1 => GeneralSettings.Ptt1Configuration != PttConfiguration.Empty,
            _ => throw new ApplicationException("Unsupported PTT index.")
        };
    }

    /// <summary>
    /// Ends the scan without saving; the ignore list stays until the next StartScanning clears it.
    /// </summary>
    private void CancelPtt()
    {
        StopScanning();
        UpdateView();
    }

    // Voice / Audio Tab
    
    private void HandleAudioApiSelected()
    {
        // With no API selected, nothing is saved and the device lists stay as they are.
        if (SelectedAudioApi == null)
        {
            return;
        }
        GeneralSettings.AudioApiName = SelectedAudioApi.Name;
        
        mVoiceManager.HandleAudioApiChanged();

        // Reload the microphone and output device lists.
        mSuspendDeviceChangeNotifications = true;
        // The suppression flag is cleared afterwards, and one HandleAudioDevicesChanged covers the
        // whole reload instead of one per restored device.
        PopulateAudioDevices();
        mSuspendDeviceChangeNotifications = false;
        mVoiceManager.HandleAudioDevicesChanged();
    }

    /// <summary>
    /// Rebuilds both device lists from the voice manager and restores the saved selections by ID.
    /// Saved IDs are never changed here, so a saved device that is missing leaves its selection
    /// null and the handlers, which return early on null, keep the old ID in settings.
    /// </summary>
    private void PopulateAudioDevices()
    {
        // Microphone devices
        MicrophoneDevices.Clear();
        // Selection is cleared before the list is rebuilt so it never points at a device from the
        // previous API.
        SelectedMicrophoneDevice = null;
        foreach (var device in mVoiceManager.GetInputDevices())
        {
            MicrophoneDevices.Add(device);
        }

        if (GeneralSettings.MicrophoneDeviceId != null)
        {
            var device = MicrophoneDevices.FirstOrDefault(d => d.Id == GeneralSettings.MicrophoneDeviceId);
            if (device != null)
            {
                SelectedMicrophoneDevice = device;
            }
        }

        // Output devices: shared for headset and speaker
        OutputDevices.Clear();
        // Headset and speaker pick from the same OutputDevices list, so both may hold the same
        // device.
        SelectedHeadsetDevice = null;
        SelectedSpeakerDevice = null;
        foreach (var device in mVoiceManager.GetOutputDevices())
        {
            OutputDevices.Add(device);
        }

        if (GeneralSettings.HeadsetDeviceId != null)
        {
            var device = OutputDevices.FirstOrDefault(d => d.Id == GeneralSettings.HeadsetDeviceId);
            if (device != null)
            {
                SelectedHeadsetDevice = device;
            }
        }

        if (GeneralSettings.SpeakerDeviceId != null)
        {
            var device = OutputDevices.FirstOrDefault(d => d.Id == GeneralSettings.SpeakerDeviceId);
            if (device != null)
            {
                SelectedSpeakerDevice = device;
            }
        }
    }

    /// <summary>
    /// A null selection, such as during a list rebuild, returns early so it cannot overwrite the
    /// saved device ID.
    /// </summary>
    private void HandleMicrophoneDeviceSelected()
    {
        if (SelectedMicrophoneDevice == null)
        {
            return;
        }

        // The ID is saved even while notifications are suspended, so a device restored during a
        // rebuild is stored without a separate voice-manager call.
        GeneralSettings.MicrophoneDeviceId = SelectedMicrophoneDevice.Id;
        if (!mSuspendDeviceChangeNotifications)
        {
            mVoiceManager.HandleAudioDevicesChanged();
        }
    }

    private void HandleHeadsetDeviceSelected()
    {
        if (SelectedHeadsetDevice == null)
        {
            return;
        }

        GeneralSettings.HeadsetDeviceId = SelectedHeadsetDevice.Id;
        if (!mSuspendDeviceChangeNotifications)
        {
            mVoiceManager.HandleAudioDevicesChanged();
        }
    }

    private void HandleSpeakerDeviceSelected()
    {
        if (SelectedSpeakerDevice == null)
        {
            return;
        }

        GeneralSettings.SpeakerDeviceId = SelectedSpeakerDevice.Id;
        if (!mSuspendDeviceChangeNotifications)
        {
            mVoiceManager.HandleAudioDevicesChanged();
        }
    }

    /// <summary>
    /// The label is built from the stored value, so a gain of 75 shows "75%" before the voice
    /// manager is told to apply it.
    /// </summary>
    private void HandleHeadsetGainChanged()
    {
        GeneralSettings.HeadsetGainPercent = HeadsetGainPercent;
        HeadsetGainLabel = $"{GeneralSettings.HeadsetGainPercent}%";
        mVoiceManager.HandleHeadsetGainChanged();
    }

    private void HandleSpeakerGainChanged()
    {
        GeneralSettings.SpeakerGainPercent = SpeakerGainPercent;
        SpeakerGainLabel = $"{GeneralSettings.SpeakerGainPercent}%";
        mVoiceManager.HandleSpeakerGainChanged();
    }

    /// <summary>
    /// The timer's state decides the direction. Stopping resets the level to 0 so the meter does
    /// not stay on the last reading.
    /// </summary>
    private void ToggleMicrophoneTest()
    {
        if (mInputVuPollTimer.IsEnabled)
        {
            ToggleMicrophoneTestButtonLabel = START_MIC_TEST_BTN_LABEL;
            mInputVuPollTimer.Stop();
            MicrophoneInputLevel = 0;
        }
        else
        {
            ToggleMicrophoneTestButtonLabel = STOP_MIC_TEST_BTN_LABEL;
            mInputVuPollTimer.Start();
        }
    }

    // General
    private void HandleClosing()
    {
        // Ending an open scan here makes sure the PTT manager hears HandlePttAssignmentStopped
        // even when the dialog closes mid-scan.
        if (ScanningPtt)
        {
            StopScanning();
        }
        
        mInputVuPollTimer.Stop();

        // A failed save is logged and swallowed so closing still finishes; changes already applied
        // to the shared GeneralSettings remain in memory.
        try
        {
            GeneralSettings.Save();
        }
        catch (Exception e)
        {
            Log.Error(e, "Error saving general settings");
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
