using Avalonia.Input;
using Avalonia.Threading;
using Ninject;
using Quamerio.Nas.Common;
using Quamerio.Nas.Crc.Networking;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Input.Commands;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Settings;
using Quamerio.Nas.Crc.Ui.Displays.SaabSaid.Targets;
using Quamerio.Nas.Messaging.Entities;
using Quamerio.Nas.Messaging.Topics;
using Quamerio.Nas.Tests.Engine;
using Quamerio.Nas.Tests.TowerCab;

namespace Quamerio.Nas.Tests.SaabSaid;

/// <summary>
/// A SAAB SAID display drawn through GLX in the display tests' X11 application, since its field
/// editor captures the mouse on the display's engine.
/// </summary>
[Collection("Display sessions")]
public class SaabSaidInputTests(DisplayFixture display) : IClassFixture<DisplayFixture>
{
    [Fact]
    public void RightClickOnTrackWithUnsetFields_OpensFieldEditorWithThemEmpty() => display.Run(GetType(), nameof(EditUnsetFields));

    private static void EditUnsetFields() => Dispatcher.UIThread.InvokeAsync(async () =>
    {
        var vm = await TowerSession.StartDisplay(new SaabSaidDisplaySettings { FacilityId = "QMR" }, (SaabSaidDisplayViewModel d) => d.WindowManager.MainWindow?.Engine);
        var session = TowerSession.Sessions.CurrentSession;

        // The server leaves the fix and both scratchpads unset.
        var at = vm.DisplayContext.Airport.Location;
        TowerSession.Kernel.Get<IEntitySubscriptionManager>().PublishEntityReceivedEvent(new EntityReceivedEvent(Topic.SaabSaidTracks("QMR"),
            new SaabSaidTrackDto("T3", "N123AB", true, VoiceType.Full, SaabSaidTrackStatus.Associated, at, 0, 3120, 20, 1200, false, "N123AB", "L", "C172", null, null, null, null, null)));

        await vm.InputManager.HandleIconSlew(new SaabSaidTarget(new SaabSaidTargetDto("N123AB", at, [], 0, null, 20)), isRightClick: true);

        Assert.Equal(SaabSaidCommandType.EditDatablockFields, vm.InputManager.Command.Type);
        Assert.Equal(["N123AB", "1200", "L", "C172", "", "", ""], vm.InputManager.Command.Entries);

        // PREFS is a prompt alone, with no entry for Up to move to.
        vm.InputManager.SetCommand(SaabSaidCommandType.Prefs);
        await vm.InputManager.HandleKeyDown(new KeyEventArgs { Key = Key.Up });
        Assert.Equal(SaabSaidCommandType.Prefs, vm.InputManager.Command.Type);
        session.Profile.HasUnsavedChanges = false;
        await TowerSession.Sessions.EndSession(false);
    }).GetAwaiter().GetResult();
}
