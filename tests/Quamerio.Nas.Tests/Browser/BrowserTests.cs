/*
 * Drives a browser tab end to end in the headless app. A tower session starts with a browser
 * display at a start URL, and the tab's settings dialog then changes the URL, label and zoom. The
 * profile read back after the session ends must hold the same edits. RunJobs after each step lets
 * queued UI work reach the web view before the asserts.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using AvaloniaWebView;
using Ninject;
using Quamerio.Nas.Crc.Ui.Dialogs;
using Quamerio.Nas.Crc.Ui.Displays.Browser;
using Quamerio.Nas.Crc.Ui.Displays.Browser.Settings;
using Quamerio.Nas.Tests.TowerCab;

namespace Quamerio.Nas.Tests.Browser;

[Collection("App")]
public class BrowserTests
{
    [AvaloniaFact]
    public async Task BrowserTab_OpensStartUrl_SettingsDialogChangesUrlLabelAndZoom_ProfileSavesThem()
    {
        var window = await TowerSession.Start(new BrowserDisplaySettings { InitialUrl = "http://127.0.0.1/charts" });
        // The browser display is expected at index 1, and the same index is read from the saved
        // profile at the end.
        var browser = (BrowserDisplayViewModel)window.Displays[1];
        window.SelectDisplayCommand.Execute(browser);
        // The headless app has no theme, so the window's item views are not built: the tab's view is made here.
        var view = new BrowserDisplay { DataContext = browser };
        Dispatcher.UIThread.RunJobs();
        var webView = (WebView)view.Content!;
        Assert.Equal(new Uri("http://127.0.0.1/charts"), webView.Url);
        Assert.Equal("http://127.0.0.1/charts", browser.DisplayContext.CurrentUrl);
        // Until a label is set, the header shows the URL's host.
        Assert.Equal("127.0.0.1", browser.HeaderText);
        Assert.Same(browser, window.SelectedDisplay);

        var dialog = TowerSession.Kernel.Get<IDialogFactory>().CreateBrowserDisplaySettingsDialog(browser.DisplayContext);
        var edits = (BrowserDisplaySettingsViewModel)dialog.DataContext!;
        edits.InitialUrl = "http://127.0.0.1/metar";
        edits.Label = "Weather";
        // The "150%" entry must reach the web view as a zoom of 1.5 and be saved as a ZoomFactor
        // of 1.5.
        edits.SelectedZoomFactor = edits.ZoomFactors.Single(z => z.Label == "150%");
        edits.SaveCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new Uri("http://127.0.0.1/metar"), webView.Url);
        Assert.Equal(1.5, webView.Zoom);
        Assert.Equal("Weather", browser.HeaderText);
        Assert.Equal("Weather", window.Title);
        // The settings are read back only after the session has ended, so they show what the
        // profile stored and not the live view models.
        var saved = (BrowserDisplaySettings)(await TowerSession.EndAndLoad()).DisplayWindowSettings[0].DisplaySettings[1];
        Assert.Equal(("http://127.0.0.1/metar", "Weather", 1.5), (saved.InitialUrl, saved.Label, saved.ZoomFactor));
    }
}
