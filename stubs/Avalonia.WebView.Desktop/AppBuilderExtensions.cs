// Stands in for the browser control library's desktop start-up hook: the builder is returned as
// it is, since the stand-in browser control needs no native runtime.
namespace Avalonia.WebView.Desktop;

public static class AppBuilderExtensions
{
    public static AppBuilder UseDesktopWebView(this AppBuilder builder)
    {
        return builder;
    }
}
