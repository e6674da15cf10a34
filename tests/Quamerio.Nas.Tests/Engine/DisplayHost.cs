using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Quamerio.Nas.Common;
using Quamerio.Nas.Render.Engine;

namespace Quamerio.Nas.Tests.Engine;

/// <summary>
/// Gives tests the one display. The test assembly is loaded again in its own load context, so the
/// display's X11 application gets its own Avalonia, apart from the headless one of view tests; each
/// check runs there, by name.
/// </summary>
public sealed class DisplayFixture
{
    private static readonly Lazy<Assembly> sIsolated = new(() =>
    {
        var path = typeof(DisplayFixture).Assembly.Location;
        return new IsolatedContext(path).LoadFromAssemblyPath(path);
    });

    public void Run(Type checks, string check)
    {
        try
        {
            var host = sIsolated.Value.GetType(typeof(DisplayHost).FullName!)!;
            host.GetMethod(nameof(DisplayHost.Start), BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
            sIsolated.Value.GetType(checks.FullName!)!.GetMethod(check, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException!).Throw();
        }
    }

    private sealed class IsolatedContext(string path) : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver mResolver = new(path);

        protected override Assembly Load(AssemblyName name)
            => mResolver.ResolveAssemblyToPath(name) is { } p ? LoadFromAssemblyPath(p) : null;

        protected override IntPtr LoadUnmanagedDll(string name)
            => mResolver.ResolveUnmanagedDllToPath(name) is { } p ? LoadUnmanagedDllFromPath(p) : IntPtr.Zero;
    }
}

/// <summary>
/// A 400x400 DisplayEngineControl in an X11 window drawn through GLX, started the way a display
/// starts its engine: from InitOpenGL. Needs DISPLAY (xvfb-run).
/// </summary>
internal static class DisplayHost
{
    internal const int SIZE = 400;

    private static readonly Lazy<Task> sStarted = new(StartApp);

    internal static DisplayEngineControl Control { get; private set; }

    internal static DisplayEngine Engine { get; private set; }

    internal static TestEngineSettings Settings { get; } = new() { Center = new GeoPoint(40, -75), Range = 40 };

    /// <summary>
    /// Raised on the UI thread inside each frame's OnRender, with the GL context current.
    /// </summary>
    internal static event Action<DisplayEngine> RenderPass;

    internal static void Start()
    {
        if (Environment.GetEnvironmentVariable("DISPLAY") is null)
            throw new InvalidOperationException("DISPLAY is not set; run the tests under xvfb-run");
        Assert.True(sStarted.Value.Wait(TimeSpan.FromSeconds(60)), "the display did not initialise OpenGL");
    }

    /// <summary>
    /// Runs work in the next frame's render pass and returns its result.
    /// </summary>
    internal static T InRenderPass<T>(Func<DisplayEngine, T> work)
    {
        var done = new TaskCompletionSource<T>();

        void Pass(DisplayEngine engine)
        {
            RenderPass -= Pass;
            try
            {
                done.SetResult(work(engine));
            }
            catch (Exception e)
            {
                done.SetException(e);
            }
        }

        RenderPass += Pass;
        Dispatcher.UIThread.Post(() => Engine.UpdateDisplay());
        return done.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The screen as RGB bytes, read back from the X server.
    /// </summary>
    internal static (byte[] Rgb, int Width) Screenshot()
    {
        using var import = Process.Start(new ProcessStartInfo("import", "-window root -depth 8 ppm:-") { RedirectStandardOutput = true })!;
        using var data = new MemoryStream();
        import.StandardOutput.BaseStream.CopyTo(data);
        import.WaitForExit();

        // Binary PPM: "P6", width, height, maximum value, one whitespace, then the pixels.
        var bytes = data.ToArray();
        var fields = new List<string>();
        var pos = 0;
        while (fields.Count < 4)
        {
            while (char.IsWhiteSpace((char)bytes[pos]))
                pos++;
            var start = pos;
            while (!char.IsWhiteSpace((char)bytes[pos]))
                pos++;
            fields.Add(System.Text.Encoding.ASCII.GetString(bytes, start, pos - start));
        }
        return (bytes[(pos + 1)..], int.Parse(fields[1]));
    }

    private static Task StartApp()
    {
        var ready = new TaskCompletionSource();
        var thread = new Thread(() =>
        {
            try
            {
                AppBuilder.Configure<Application>()
                    .UsePlatformDetect()
                    .With(new X11PlatformOptions { RenderingMode = [X11RenderingMode.Glx], GlxRendererBlacklist = new List<string>() })
                    .SetupWithoutStarting();
                Application.Current!.Styles.Add(new FluentTheme());

                Control = new DisplayEngineControl();
                Control.InitOpenGL += () =>
                {
                    Engine = Control.Initialize(Settings);
                    Engine.OnRender += () => RenderPass?.Invoke(Engine);
                    ready.TrySetResult();
                };
                new Window
                {
                    Width = SIZE,
                    Height = SIZE,
                    Position = new PixelPoint(0, 0),
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Content = Control,
                }.Show();
            }
            catch (Exception e)
            {
                ready.TrySetException(e);
                return;
            }
            Dispatcher.UIThread.MainLoop(CancellationToken.None);
        })
        {
            IsBackground = true,
        };
        thread.Start();
        return ready.Task;
    }
}

internal sealed class TestEngineSettings : IEngineSettings
{
    public DisplayType DisplayType { get; set; } = DisplayType.Stars;

    public double MaxDepth { get; set; } = 100;

    public GeoPoint Center { get; set; }

    public double Range { get; set; }

    public double Rotation { get; set; }
}
