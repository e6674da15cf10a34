using System;
using Avalonia;
using Avalonia.Logging;
using Avalonia.ReactiveUI;
using Avalonia.WebView.Desktop;
using Quamerio.Nas.Crc;
using Velopack;

namespace AvaloniaApp;

/// <summary>
/// Entry point for the desktop client. The builder applies each configuration step in order, and
/// the native options restrict Avalonia's native backend to OpenGL rendering only.
/// </summary>
internal sealed class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    public static void Main(string[] args)
    {
        VelopackApp.Build().Run();
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace(level: LogEventLevel.Warning)
            .UseReactiveUI()
            .UseDesktopWebView()
            .With(new AvaloniaNativePlatformOptions() { RenderingMode = [AvaloniaNativeRenderingMode.OpenGl] })
            .With(new X11PlatformOptions { RenderingMode = [X11RenderingMode.Glx], GlxRendererBlacklist = new List<string>() });

}
