/*
 * Startup for an Avalonia desktop client: it resolves the install folder, sets JSON defaults,
 * builds a Ninject container, configures Serilog and loads general settings while a startup window
 * shows. A second instance only forwards a --profile argument over IPC and exits. Otherwise it
 * runs the update checks and initializes the repositories in a fixed order, then closes the
 * startup window and hands control to the session manager. Failures go through HandleError, which
 * logs them, shows a blocking error box and, when fatal, shuts down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using AvaloniaExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Ninject;
using Serilog;
using Quamerio.Nas.Crc.Io;
using Quamerio.Nas.Crc.Logging;
using Quamerio.Nas.Crc.Container;
using Quamerio.Nas.Crc.NasData;
using Quamerio.Nas.Crc.Sessions;
using Quamerio.Nas.Crc.Settings;
using Quamerio.Nas.Crc.Ui.Controls;
using Quamerio.Nas.Crc.Ui.Hardware;
using Quamerio.Nas.Crc.Ui.Startup;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Quamerio.Nas.Crc.Updates;
using Quamerio.Nas.Crc.Utils;
using Quamerio.Nas.Crc.Voice;

namespace Quamerio.Nas.Crc;

public partial class App : Application
{
    /// <summary>
    /// Created once the install path is known; every service below is resolved from it, and it is
    /// disposed on exit.
    /// </summary>
    private StandardKernel mContainer;
    /// <summary>
    /// Static so the named mutex handle stays open for the whole process, which keeps the name
    /// visible to later instances.
    /// </summary>
    private static Mutex sSingleInstanceMutex;

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override async void OnFrameworkInitializationCompleted()
    {
        base.OnFrameworkInitializationCompleted();

        // Closing the startup window must not end the program; the session manager ends it.
        var desktop = (IClassicDesktopStyleApplicationLifetime)ApplicationLifetime!;
        desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        desktop.Exit += OnExit;
        // Later steps read options of the form "--name=value" from these arguments.
        var args = desktop.Args ?? [];

        var exePath = Environment.ProcessPath;

        if (exePath == null)
        {
            ShowError("Process path returned null.");
            this.Shutdown();
            return;
        }

        var installPath = Path.GetDirectoryName(exePath);

        if (installPath == null)
        {
            ShowError("Install path returned null.");
            this.Shutdown();
            return;
        }

        // The install root is one level above the executable's folder; for an executable at
        // <root>/bin/app.exe this gives <root>.
        installPath = Directory.GetParent(installPath)!.FullName;

        if (Debugger.IsAttached)
        {
            // Under a debugger the install root is a "CRC" folder in local application data
            // instead.
            installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CRC");
        }

        PathProvider.SetInstallPath(installPath);

        // Set before the container is built and before settings load, so later JsonConvert calls
        // without explicit settings get indented output, enum names as strings and type names
        // resolved through ProgramTypesBinder.
        JsonConvert.DefaultSettings = () => new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ProgramTypesBinder(),
            Converters = new List<JsonConverter> { new StringEnumConverter() },
        };

        mContainer = new StandardKernel(new Bindings());

        // Logging is set up after the container exists because the error sink is resolved from it;
        // "--debug" in any letter case adds a Trace sink and lowers the minimum level to Debug.
        SetupLogging(args.Contains("--debug", StringComparer.InvariantCultureIgnoreCase));

        var fileVersion = GetType().Assembly.GetCustomAttribute<AssemblyProductAttribute>();
        var version = GetType().Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
        Log.Information("{Product} version {Version} starting up", fileVersion?.Product, version?.InformationalVersion);

        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

        try
        {
            var generalSettings = await GeneralSettings.Load();
            mContainer.Bind<GeneralSettings>().ToConstant(generalSettings);
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error loading general settings", true);
            return;
        }

        var startupWindow = mContainer.Get<StartupWindow>();
        startupWindow.Show();

        string profile = null;
        // Only the text after the first "=" is taken, so "--profile=a=b" yields "a".
        var profileArg = args.FirstOrDefault(a => a.StartsWith("--profile="));

        if (profileArg != null)
        {
            profile = profileArg.Split("=")[1];
        }

        var alreadyRunning = IsAlreadyRunning();

        // if already running, open profile and shutdown
        if (!Debugger.IsAttached && alreadyRunning)
        {
            var ipcManager = mContainer.Get<IIpcManager>();

            if (!string.IsNullOrEmpty(profile))
            {
                ipcManager.OpenProfile(profile);
            }

            Log.Information("App is already running, shutting down");
            this.Shutdown();
            return;
        }

        var nasServerUrl = args.FirstOrDefault(a => a.StartsWith("--nasServerUrl="));

        if (nasServerUrl != null)
        {
            // The same URL overrides both the client updater and the configuration provider before
            // either of them runs.
            var url = nasServerUrl.Split("=")[1];
            mContainer.Get<IClientUpdater>().OverrideServerUrl(url);
            mContainer.Get<INasConfigurationProvider>().OverrideServerUrl(url);
        }

        // A true result from the client updater ends this instance; a failed check is reported but
        // counts as false, so startup goes on.
        if (await CheckForClientUpdates())
        {
            this.Shutdown();
            return;
        }

        try
        {
            await mContainer.Get<INasConfigurationProvider>().Initialize();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error initializing NAS configuration provider", true);
            return;
        }

        try
        {
            await mContainer.Get<IArtccRepository>().Initialize();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error initializing ARTCC repository", true);
            return;
        }

        // Update failures are not fatal; each checker only reports its error and startup
        // continues.
        await CheckForArtccUpdates();

        // updates do not depend on repositories being initialized
        await CheckForAircraftSpecsUpdates();
        await CheckForAircraftCwtUpdates();
        // These three run before their repositories read the files below at the PathProvider
        // paths.
        await CheckForNavDataUpdates();

        try
        {
            await mContainer.Get<INavDataRepository>().Initialize(PathProvider.NavDataFilePath);
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error initializing navigation data repository", true);
            return;
        }

        try
        {
            await mContainer.Get<IAircraftSpecRepository>().Initialize(PathProvider.AircraftSpecsFilePath);
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error initializing aircraft specs repository", true);
            return;
        }

        try
        {
            await mContainer.Get<IAircraftCwtRepository>().Initialize(PathProvider.AircraftCwtFilePath);
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error initializing aircraft cwt repository", true);
            return;
        }

        // Only the first instance starts the IPC manager; under a debugger a second copy skips
        // this step.
        if (!alreadyRunning)
        {
            try
            {
                mContainer.Get<IIpcManager>().Initialize();
            }
            catch (Exception ex)
            {
                HandleError(ex, "Error initializing IPC manager", true);
                return;
            }
        }

        // These are resolved only so they get created; the results are not kept.
        mContainer.Get<DiscordRpc>();
        mContainer.Get<IPttManager>();
        mContainer.Get<IVcsKeyboardReader>().Initialize();

        var voiceServerUrl = args.FirstOrDefault(a => a.StartsWith("--voiceServerUrl="));

        if (voiceServerUrl != null)
        {
            var url = voiceServerUrl.Split("=")[1];
            var voiceManager = mContainer.Get<IVoiceManager>();
            voiceManager.OverrideServerUrl(url);
        }

        startupWindow.Close();

        if (profile != null)
        {
            await mContainer.Get<ISessionManager>().Run(profile);
        }
        else
        {
            // Without a profile the session manager's Run is started but not awaited, so this
            // handler returns while it runs.
            mContainer.Get<ISessionManager>().Run();
        }
    }

    private void SetupLogging(bool debugMode)
    {
        var fileName = Path.Combine(PathProvider.LogsFolderPath, "Log.txt");

        var loggerConfig = new LoggerConfiguration()
            .WriteTo
            .File(fileName, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7,
                fileSizeLimitBytes: 1024 * 1024 * 1024)
            .WriteTo
            .ErrorToEventSink(mContainer.Get<ErrorToEventSink>());

        if (debugMode)
            loggerConfig = loggerConfig
                .WriteTo
                .Trace()
                .MinimumLevel
                .Debug();

        Log.Logger = loggerConfig
            .CreateLogger();
    }

    /// <summary>
    /// Returns true when another process already holds a mutex named after this assembly's file.
    /// </summary>
    private static bool IsAlreadyRunning()
    {
        var curAssembly = Assembly.GetExecutingAssembly();
        FileSystemInfo fileInfo = new FileInfo(curAssembly.Location);
        // Asking for initial ownership tells through createdNew whether the name already existed.
        sSingleInstanceMutex = new Mutex(true, "Global\\" + fileInfo.Name, out var createdNew);

        if (createdNew)
        {
            // Ownership is given back at once; the open handle alone keeps the name alive for
            // later instances to find.
            sSingleInstanceMutex.ReleaseMutex();
        }

        return !createdNew;
    }

    private async Task<bool> CheckForClientUpdates()
    {
        try
        {
            // True from the updater makes the caller shut down.
            return await mContainer.Get<IClientUpdater>().Run();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error checking for client updates", false);
        }

        return false;
    }

    private async Task CheckForAircraftSpecsUpdates()
    {
        try
        {
            await mContainer.Get<IAircraftSpecsUpdater>().Run();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error checking for aircraft specs updates", false);
        }
    }

    private async Task CheckForAircraftCwtUpdates()
    {
        try
        {
            await mContainer.Get<IAircraftCwtUpdater>().Run();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error checking for aircraft cwt updates", false);
        }
    }

    private async Task CheckForNavDataUpdates()
    {
        try
        {
            await mContainer.Get<INavDataUpdater>().Run();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error checking for nav data updates", false);
        }
    }

    private async Task CheckForArtccUpdates()
    {
        try
        {
            await mContainer.Get<IArtccUpdater>().Run();
        }
        catch (Exception ex)
        {
            HandleError(ex, "Error checking for ARTCC data updates", false);
        }
    }

    private void OnExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
    {
        // The null check covers an exit that happens before the container was created, as on the
        // early path failures.
        mContainer?.Dispose();
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Thrown objects that are not Exceptions are neither logged nor shown.
        if (e.ExceptionObject is not Exception ex)
        {
            return;
        }

        Log.Error(ex, "Unhandled exception");

        ShowError(ex.Message);
    }

    /// <summary>
    /// Blocks until the box is closed, running the UI loop meanwhile.
    /// </summary>
    private static void ShowError(string error)
    {
        // Off the UI thread the call is marshalled there and waits for it, so callers on any
        // thread block until the box closes.
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Invoke(() => ShowError(error));
            return;
        }

        var box = new CrcMessageBox(new CrcMessageBoxViewModel
        {
            Type = CrcMessageBoxType.Error,
            Caption = "Error",
            Message = "An error has occurred. Please refer to the log file for details. The error is: " + error
        });
        using var cancellationSource = new CancellationTokenSource();
        box.Closed += (_, _) => cancellationSource.Cancel();
        box.Show();
        // The nested loop keeps the UI responsive and returns only when the Closed handler cancels
        // the token.
        Dispatcher.UIThread.MainLoop(cancellationSource.Token);
    }

    private void HandleError(Exception ex, string context, bool fatal)
    {
        Log.Error(ex, context);

        ShowError(ex.Message);

        // Because ShowError blocks, shutdown happens only after the user closes the error box.
        if (fatal)
        {
            this.Shutdown();
        }
    }
}
