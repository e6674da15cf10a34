/*
 * Runs a tower session against a NasServerFixture and checks what the voice switch sends to the
 * AFV log, which the tests read as the record of the voice client's calls. ConnectAsTower saves
 * and starts a profile, connects it as a controller, waits until the log and IVoiceManager agree
 * on the voice state, and returns the single transceiver row. The tests then drive that row's
 * toggle commands and a push-to-talk key and compare the row's states with the newest log lines.
 * Each test ends its session in a finally block, and the static constructor sets up the shared
 * kernel's PTT settings once.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.CommandProcessing;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Profiles;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Crc.Ui.ToolWindows.VoiceSwitch;
using Quamerio.Nas.Crc.Voice;
using Quamerio.Nas.Tests.App;
using Quamerio.Nas.Tests.Network;
using Connect = Quamerio.Nas.Crc.Commands.Connect;

namespace Quamerio.Nas.Tests.Voice;

/// <summary>
/// A QMR_TWR session connected to the stand-in server, its voice switch driving the afv_native stand-in,
/// whose log (Logs/afv.log) is what the stand-in reports.
/// </summary>
[Collection("App")]
public class VoiceSwitchTests : IDisposable
{
    /// <summary>
    /// The frequency in hertz as it appears in log lines; the row shows it as "118.300".
    /// </summary>
    private const string FREQUENCY = "118300000";
    private static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(20);
    private static readonly string sFolder = AppKernel.Folder;
    private static readonly StandardKernel sKernel = AppKernel.Kernel;
    /// <summary>
    /// Each test gets its own server, disposed through Dispose after the test.
    /// </summary>
    private readonly NasServerFixture mServer = new();
    /// <summary>
    /// Count of log lines that existed before this test connected, so StandInLog leaves out earlier
    /// sessions' lines.
    /// </summary>
    private int mLogStart;

    /// <summary>
    /// Rebinds GeneralSettings as a constant, reusing an existing binding's instance if there is
    /// one, so the PTT setting made here is what every later resolution sees. Resolving IPttManager
    /// here creates it before any test presses the key.
    /// </summary>
    static VoiceSwitchTests()
    {
        PathProvider.SetInstallPath(sFolder);
        var settings = sKernel.GetBindings(typeof(GeneralSettings)).Any() ? sKernel.Get<GeneralSettings>() : new GeneralSettings();
        sKernel.Rebind<GeneralSettings>().ToConstant(settings);
        // Right Control becomes PTT 0, the key both tests press.
        settings.Ptt0Configuration = PttConfiguration.CreateKeyboard((int)PhysicalKey.ControlRight);
        Directory.CreateDirectory(PathProvider.LogsFolderPath);
        sKernel.Get<IPttManager>();
    }

    public VoiceSwitchTests()
    {
        // PathProvider's install path is static, and other tests in the App collection set it too,
        // so it is reset before each test.
        PathProvider.SetInstallPath(sFolder);
    }

    public void Dispose() => mServer.Dispose();

    private static IVoiceManager Voice => sKernel.Get<IVoiceManager>();

    /// <summary>
    /// Returns an empty list while the log file does not exist yet.
    /// </summary>
    private List<string> StandInLog => File.Exists(PathProvider.AFVLogFilePath)
        ? File.ReadAllLines(PathProvider.AFVLogFilePath).Skip(mLogStart).ToList()
        : [];

    private async Task<TransceiverSetViewModel> ConnectAsTower(string voiceServerUrl)
    {
        mLogStart = File.Exists(PathProvider.AFVLogFilePath) ? File.ReadAllLines(PathProvider.AFVLogFilePath).Length : 0;
        Voice.OverrideServerUrl(voiceServerUrl);
        var window = new DisplayWindowSettings();
        window.DisplaySettings.Add(new TowerCabDisplaySettings { FacilityId = "QMR" });
        var profile = new Profile { Name = "Voice", ArtccId = "ZQM", LastUsedPositionId = "qmr-twr" };
        profile.DisplayWindowSettings.Add(window);
        sKernel.Get<IProfileRepository>().Save(profile);
        var sessions = sKernel.Get<ISessionManager>();
        await sessions.StartSession(profile).WaitAsync(TIMEOUT);
        var environment = new NasEnvironment("Test", mServer.Url + "/hubs/client", mServer.Url + "/api", false, false);
        await sKernel.Get<ICommandBus>().Handle(new Connect.Command(environment, sessions.CurrentSession!.PrimaryPosition!,
            PositionRole.Controller, NetworkRating.Controller1)).WaitAsync(TIMEOUT);
        // Waits for a "connect" line first, so the next check does not pass early on a log with no
        // voice entries at all.
        await Until(() => StandInLog.Any(l => l.StartsWith("connect ")));
        // Passes when IsVoiceConnected agrees with the log's ": connected" line and, if connected,
        // the transmitter is logged as on. An unreachable server passes at once with both false.
        await Until(() => Voice.IsVoiceConnected == StandInLog.Any(l => l.EndsWith(": connected")) &&
                          (!Voice.IsVoiceConnected || StandInLog.Contains($"SetTx {FREQUENCY} on")));
        return Assert.Single(sKernel.Get<VoiceSwitchViewModel>().TransceiverSets);
    }

    /// <summary>
    /// Polls up to 250 times with 20 ms pauses, running UI dispatcher jobs between checks so the
    /// view models keep up, then asserts once more with the log as the failure message.
    /// </summary>
    private async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 250 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }

        Assert.True(condition(), string.Join('\n', StandInLog));
    }

    /// <summary>
    /// The key events need a shown window to be raised on.
    /// </summary>
    private static Window PttWindow()
    {
        var window = new Window();
        window.Show();
        return window;
    }

    private static async Task EndSession()
    {
        var sessions = sKernel.Get<ISessionManager>();
        // Disconnects before ending, and EndSession(false) ends the session without switching
        // profile.
        await sessions.CurrentSession!.Disconnect().WaitAsync(TIMEOUT);
        await sessions.EndSession(false).WaitAsync(TIMEOUT);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task VoiceSwitch_TogglesRxTx_AndPttKeysTheTransmitter_OnTheStandIn()
    {
        var row = await ConnectAsTower(mServer.Url);
        try
        {
            Assert.Equal("118.300", row.FrequencyLabel);
            Assert.Equal((FeatureState.On, FeatureState.On), (row.TransmitState, row.ReceiveState));
            // The frequency is added with a trailing space, so the exact expected line depends on
            // the line format.
            Assert.Contains($"add {FREQUENCY} ", StandInLog);

            await row.ToggleTransmitEnabledCommand.ExecuteAsync(null).WaitAsync(TIMEOUT);
            Assert.Equal((FeatureState.Off, FeatureState.On), (row.TransmitState, row.ReceiveState));
            // Turning TX off leaves RX on and logs only a SetTx off line.
            Assert.Equal($"SetTx {FREQUENCY} off", StandInLog.Last(l => l.StartsWith("SetTx")));

            await row.ToggleReceiveEnabledCommand.ExecuteAsync(null).WaitAsync(TIMEOUT);
            Assert.Equal(FeatureState.Off, row.ReceiveState);
            // Turning RX off removes the frequency as the newest log line.
            Assert.Equal($"remove {FREQUENCY}", StandInLog[^1]);

            // Transmit brings receive back: the frequency is added again with TX on.
            await row.ToggleTransmitEnabledCommand.ExecuteAsync(null).WaitAsync(TIMEOUT);
            Assert.Equal((FeatureState.On, FeatureState.On), (row.TransmitState, row.ReceiveState));
            Assert.Equal($"SetTx {FREQUENCY} on", StandInLog.Last(l => l.StartsWith("SetTx")));

            var window = PttWindow();
            // Right Control matches the Ptt0 configuration from the static constructor, so the
            // transmitter turns Active and the log ends with "ptt down".
            window.KeyPressQwerty(PhysicalKey.ControlRight, RawInputModifiers.None);
            Assert.Equal(FeatureState.Active, row.TransmitState);
            Assert.Equal("ptt down", StandInLog[^1]);
            window.KeyReleaseQwerty(PhysicalKey.ControlRight, RawInputModifiers.None);
            Assert.Equal(FeatureState.On, row.TransmitState);
            Assert.Equal("ptt up", StandInLog[^1]);
            window.Close();
        }
        finally
        {
            await EndSession();
        }
    }

    [AvaloniaFact]
    public async Task UnreachableVoiceServer_LeavesVoiceDisconnected_AndPttDoesNotTransmit()
    {
        // Nothing answers on port 1, so the log records the connection as unreachable.
        var row = await ConnectAsTower("http://127.0.0.1:1");
        try
        {
            Assert.False(Voice.IsVoiceConnected);
            Assert.Contains("connect http://127.0.0.1:1: unreachable", StandInLog);
            // The row still shows TX On even though voice never connected.
            Assert.Equal(FeatureState.On, row.TransmitState);

            var window = PttWindow();
            window.KeyPressQwerty(PhysicalKey.ControlRight, RawInputModifiers.None);
            // Pressing PTT without a voice connection leaves TX at On rather than Active.
            Assert.Equal(FeatureState.On, row.TransmitState);
            window.KeyReleaseQwerty(PhysicalKey.ControlRight, RawInputModifiers.None);
            window.Close();
        }
        finally
        {
            await EndSession();
        }
    }
}
