using Avalonia;
using Avalonia.Headless;
using Quamerio.Nas.Tests.App;

[assembly: AvaloniaTestApplication(typeof(TestAppBuilder))]

namespace Quamerio.Nas.Tests.App;

/// <summary>
/// The headless application the view and start tests run in.
/// </summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
