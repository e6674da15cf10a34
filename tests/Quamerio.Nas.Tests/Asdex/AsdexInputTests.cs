/*
 * Drives an ASDE-X display in a real GL window through the shared display fixture. Each fact asks
 * the fixture to run a named private static method of this class, whose body is posted to the UI
 * thread and blocked on until it finishes. The method starts a tower session with an ASDE-X
 * display and makes the server session active. It publishes a target and an associated track at
 * the airport, then sends F12 and a left click at the target's screen point to the display's GL
 * control. It checks that the selected target has alerts inhibited.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays;
using Quamerio.Nas.Crc.Ui.Displays.Asdex;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Input;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Settings;
using Quamerio.Nas.Crc.Ui.Displays.Asdex.Targets;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Render.Engine;
using Quamerio.Nas.Tests.Engine;
using Quamerio.Nas.Tests.TowerCab;

namespace Quamerio.Nas.Tests.Asdex;

/// <summary>
/// An ASDE-X display drawn through GLX in the display tests' X11 application, given key and mouse
/// input on its GL control.
/// </summary>
[Collection("Display sessions")]
public class AsdexInputTests(DisplayFixture display) : IClassFixture<DisplayFixture>
{
    [Fact]
    public void TrackAlertInhibit_ClickOnATrackedTarget_InhibitsThatTarget() => display.Run(GetType(), nameof(InhibitTrackedTarget));

    private static void InhibitTrackedTarget() => Dispatcher.UIThread.InvokeAsync(async () =>
    {
        // The selector tells the helper which engine belongs to the new display: the active
        // window's engine.
        var vm = await TowerSession.StartDisplay(new AsdexDisplaySettings { FacilityId = "QMR" }, (AsdexDisplayViewModel d) => d.WindowManager.ActiveWindow?.Engine);
        var session = TowerSession.Sessions.CurrentSession;
        // Commands are refused while the session is not active.
        session.SetServerSessionActive(true);

        var main = vm.WindowManager.MainWindow;

        var at = vm.DisplayContext.Airport.Location;
        var entities = TowerSession.Kernel.Get<IEntitySubscriptionManager>();
        entities.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.AsdexTargets("QMR"), new AsdexTargetDto("AAL123", at, [], 137, 137, 20, false)));
        entities.PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.AsdexTracks("QMR"),
            new AsdexTrackDto("T1", "AAL123", VoiceType.Full, AsdexTrackStatus.Associated, at, 137, null, 20, 4602, false, "AAL123", "L", "A320", null, null, null, null, null)));

        // The input is raised on the single GL control inside the first display window, where the
        // display's key and pointer handlers receive it.
        var gl = session.DisplayWindows[0].GetVisualDescendants().OfType<GLControl>().Single();
        // F12 enters the command that the following click completes on the target under the
        // pointer.
        gl.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.F12 });
        // The target's geographic point becomes a pixel in the main window's engine. It is then
        // translated into display window coordinates, because the pressed event's position is
        // given relative to that window.
        var point = main.Engine!.GeoPointToPoint(at);
        var position = gl.TranslatePoint(new Point(point.X, point.Y), session.DisplayWindows[0])!.Value;
        // The pointer is a new mouse pointer with a free id, marked as primary.
        var pointer = new Pointer(Pointer.GetNextFreeId(), PointerType.Mouse, true);
        gl.RaiseEvent(new PointerPressedEventArgs(gl, pointer, session.DisplayWindows[0], position, 0,
            new(RawInputModifiers.LeftMouseButton, PointerUpdateKind.LeftButtonPressed), KeyModifiers.None));

        // The target is toggled before the hub is told, which this unconnected session cannot do.
        var input = (InputManager)vm.InputManager;
        Assert.True(Assert.IsType<AsdexTarget>(input.Command.SelectedIcon).AlertsInhibited);
        // The profile is marked saved before the session ends.
        session.Profile.HasUnsavedChanges = false;
        await TowerSession.Sessions.EndSession(false);
    }).GetAwaiter().GetResult();
}
