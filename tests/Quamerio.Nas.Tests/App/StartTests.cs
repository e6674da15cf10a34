/*
 * Starts the real application with a NAS server URL that nothing answers on. A handler catches
 * every message box as it opens, records its message and closes it. The UI loop runs until the
 * application lifetime exits or 20 seconds pass. The test then checks that exactly one error was
 * shown, that it names the unreachable host and port, and that the start-up log lines appear in
 * the expected order.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Quamerio.Nas.Crc.Ui.Controls;
using Quamerio.Nas.Crc.Ui.ViewModels;
using Serilog;
using Velopack;

namespace Quamerio.Nas.Tests.App;

[Collection("App")]
public class StartTests
{
    [AvaloniaFact]
    public void Start_WithoutNasConfiguration_ShowsErrorBoxAndStops()
    {
        // Velopack expects its app builder to run before the rest of start-up, as it would at the
        // top of Main.
        VelopackApp.Build().Run();
        // Logs are looked for in a Logs folder inside the parent of the directory that holds the
        // test executable. Whether it already existed is recorded so it is removed only if this
        // test created it.
        var logs = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Environment.ProcessPath)!)!.FullName, "Logs");
        var logsExisted = Directory.Exists(logs);
        using var lifetime = new ClassicDesktopStyleApplicationLifetime { Args = ["--nasServerUrl=http://127.0.0.1:1"] };
        var app = new Crc.App { ApplicationLifetime = lifetime };
        using var exited = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        // The lifetime's Exit event cancels the token, which ends MainLoop below. Otherwise the 20
        // second timeout ends it.
        lifetime.Exit += (_, _) => exited.Cancel();
        var errors = new List<string>();
        using var closer = Window.WindowOpenedEvent.AddClassHandler<CrcMessageBox>((box, _) =>
        {
            errors.Add(((CrcMessageBoxViewModel)box.DataContext!).Message);
            // Close is posted rather than called inside the opened handler, so the window finishes
            // opening before it closes.
            Dispatcher.UIThread.Post(box.Close);
        });

        app.OnFrameworkInitializationCompleted();
        Dispatcher.UIThread.MainLoop(exited.Token);
        // Flushing the logger ensures the file is complete before it is read.
        Log.CloseAndFlush();

        var error = Assert.Single(errors);
        Assert.Contains("127.0.0.1:1", error);
        // The log file whose path sorts last is the one read.
        var log = File.ReadAllLines(Directory.GetFiles(logs).Max()!);
        if (!logsExisted)
        {
            Directory.Delete(logs, true);
        }

        var steps = new[] { "starting up", "client update", "Initializing NAS configuration provider", "Error initializing NAS configuration provider" };
        // Each step maps to the last line containing it, or -1 if none does. Equal ordering proves
        // the four steps were logged in this sequence.
        var lines = steps.Select(s => Array.FindLastIndex(log, l => l.Contains(s))).ToList();
        Assert.DoesNotContain(-1, lines);
        Assert.Equal(lines.Order(), lines);
    }
}
