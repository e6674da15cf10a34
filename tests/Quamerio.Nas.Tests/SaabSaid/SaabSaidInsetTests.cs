using Avalonia;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Ninject;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Windows;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Tests.Engine;
using Quamerio.Nas.Tests.TowerCab;

namespace Quamerio.Nas.Tests.SaabSaid;

/// <summary>
/// A SAAB SAID display drawn through GLX in the display tests' X11 application, with an inset
/// window whose own button bar is clicked and wheeled on its GL control. It shares the tower cab
/// input test's session manager, so the two run one after the other.
/// </summary>
[Collection("Display sessions")]
public class SaabSaidInsetTests(DisplayFixture display) : IClassFixture<DisplayFixture>
{
    [Fact]
    public void InsetRangeButton_ZoomsTheInsetOnly_ProfileKeepsBothRanges() => display.Run(GetType(), nameof(InsetRange));

    private static void InsetRange() => Dispatcher.UIThread.InvokeAsync(async () =>
    {
        var manager = (await TowerSession.StartDisplay(new SaabSaidDisplaySettings { FacilityId = "QMR" }, (SaabSaidDisplayViewModel d) => d.WindowManager.MainWindow?.Engine)).WindowManager;
        var window = TowerSession.Sessions.CurrentSession.DisplayWindows[0];
        var windowModel = window.ViewModel;

        manager.AddWindow(new SaabSaidWindowBounds(new(300, 150), new(500, 300), manager.DisplaySize, manager.ScaleFactor));
        for (var i = 0; i < 200 && window.GetVisualDescendants().OfType<GLControl>().Count(g => g.Bounds.Width > 0) < 2; i++)
        {
            await Task.Delay(50);
        }

        // A few frames lay out the inset's bar.
        await Task.Delay(1000);
        var gl = window.GetVisualDescendants().OfType<GLControl>().MinBy(g => g.Bounds.Width)!;
        var pointer = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
        // The RANGE button is the first of the bar, at the inset's top left.
        var at = gl.TranslatePoint(new Point(10, 10), window)!.Value;
        void Click()
        {
            gl.RaiseEvent(new PointerPressedEventArgs(gl, pointer, window, at, 0, new(RawInputModifiers.LeftMouseButton, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None));
            gl.RaiseEvent(new PointerReleasedEventArgs(gl, pointer, window, at, 0, new(RawInputModifiers.None, PointerUpdateKind.LeftButtonReleased), KeyModifiers.None, MouseButton.Left));
        }

        Click();
        gl.RaiseEvent(new PointerWheelEventArgs(gl, pointer, window, at, 0, new(RawInputModifiers.None, PointerUpdateKind.Other), KeyModifiers.None, new Vector(0, 1)));
        Click();
        var insetRange = manager.ActiveWindow.Settings.Range;
        Assert.False(manager.ActiveWindow.IsMainWindow);
        Assert.True(insetRange < 100);
        Assert.Equal(100, manager.MainWindow.Settings.Range);

        windowModel.SaveProfileCommand.Execute(null);
        var saved = (SaabSaidDisplaySettings)(await TowerSession.EndAndLoad()).DisplayWindowSettings[0].DisplaySettings[0];
        Assert.Equal([100, insetRange], saved.CurrentPrefSet.Windows.Select(w => w.Range));
    }).GetAwaiter().GetResult();
}
