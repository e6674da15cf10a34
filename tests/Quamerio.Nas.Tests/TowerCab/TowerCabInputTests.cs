/*
 * DisplayFixture.Run calls PanZoomRotate by name. Its body runs on the UI thread, and the test
 * blocks on the result. A tower session is started, the test waits for the display engine, and
 * then it raises wheel, right-drag and Control+arrow events directly on the single GL control. It
 * checks range, centre and rotation in the display settings and in the profile saved on ending.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab;
using Quamerio.Nas.Crc.Ui.Displays.TowerCab.Settings;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Tests.Engine;

namespace Quamerio.Nas.Tests.TowerCab;

/// <summary>
/// A tower cab display drawn through GLX in the display tests' X11 application, given mouse and key
/// input on its GL control.
/// </summary>
[Collection("Display sessions")]
public class TowerCabInputTests(DisplayFixture display) : IClassFixture<DisplayFixture>
{
    [Fact]
    public void WheelZooms_RightDragPans_ControlArrowRotates_ProfileSavesTheView() => display.Run(GetType(), nameof(PanZoomRotate));

    private static void PanZoomRotate() => Dispatcher.UIThread.InvokeAsync(async () =>
    {
        var windowModel = await TowerSession.Start();
        var context = ((TowerCabDisplayViewModel)windowModel.Displays[0]).DisplayContext;
        var window = TowerSession.Sessions.CurrentSession.DisplayWindows[0];
        // The engine stays null until the GL control exists. Waiting up to 200 times 50 ms lets
        // the loop end instead of hanging.
        for (var i = 0; i < 200 && context.Engine == null; i++)
        {
            await Task.Delay(50);
        }

        var gl = window.GetVisualDescendants().OfType<GLControl>().Single();
        var pointer = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
        // The point 100,100 on the GL control is translated into window coordinates, which the
        // events' position is relative to.
        var at = gl.TranslatePoint(new Point(100, 100), window)!.Value;
        PointerPointProperties Right(PointerUpdateKind kind) => new(RawInputModifiers.RightMouseButton, kind);

        // One wheel step up must bring range to 135, checked to 6 decimal places.
        gl.RaiseEvent(new PointerWheelEventArgs(gl, pointer, window, at, 0, new(RawInputModifiers.None, PointerUpdateKind.Other), KeyModifiers.None, new Vector(0, 1)));
        Assert.Equal(135, context.Settings.Range, 6);

        var center = context.Settings.Center;
        // Right press, a 50 px move right and a release must lower the centre longitude and leave
        // latitude equal to 4 places.
        gl.RaiseEvent(new PointerPressedEventArgs(gl, pointer, window, at, 0, Right(PointerUpdateKind.RightButtonPressed), KeyModifiers.None));
        gl.RaiseEvent(new PointerEventArgs(InputElement.PointerMovedEvent, gl, pointer, window, at + new Point(50, 0), 0, Right(PointerUpdateKind.Other), KeyModifiers.None));
        gl.RaiseEvent(new PointerReleasedEventArgs(gl, pointer, window, at + new Point(50, 0), 0, new(RawInputModifiers.None, PointerUpdateKind.RightButtonReleased), KeyModifiers.None, MouseButton.Right));
        Assert.True(context.Settings.Center.Lon < center.Lon);
        Assert.Equal(center.Lat, context.Settings.Center.Lat, 4);

        // Control+Right must set rotation to 1.
        gl.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Right, KeyModifiers = KeyModifiers.Control });
        Assert.Equal(1, context.Settings.Rotation);

        var panned = context.Settings.Center;
        // Range is rounded to 6 places before comparison because the saved value is a double.
        var saved = (TowerCabDisplaySettings)(await TowerSession.EndAndLoad()).DisplayWindowSettings[0].DisplaySettings[0];
        Assert.Equal((135.0, panned, 1.0), (Math.Round(saved.Range, 6), saved.Center, saved.Rotation));
    }).GetAwaiter().GetResult();
}
